using System;
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Alrovel
{
    /// <summary>
    /// Mono's DataPager data-binds its pager fields whenever it creates them, also when a postback
    /// recreates them, which empties a Repeater in a pager template before its items can raise
    /// their commands. This pager creates the fields without binding them; the page binds what it
    /// needs.
    /// </summary>
    public class PostBackDataPager : DataPager
    {
        protected override void CreatePagerFields()
        {
            Controls.Clear();
            foreach (DataPagerField field in Fields)
            {
                var item = new DataPagerFieldItem(field, this);
                if (field.Visible)
                    field.CreateDataPagers(item, StartRowIndex, MaximumRows, TotalRowCount, Fields.IndexOf(field));
                Controls.Add(item);
            }
        }
    }

    /// <summary>
    /// Mono's TemplatePagerField drops the commands its template's buttons bubble up, because it
    /// expects other event arguments than the pager hands it. This field raises PagerCommand for
    /// them and moves the pager as the handler asks.
    /// </summary>
    public class PostBackTemplatePagerField : TemplatePagerField
    {
        public override void HandleEvent(System.Web.UI.WebControls.CommandEventArgs e)
        {
            var args = new DataPagerCommandEventArgs(this, DataPager.TotalRowCount, e, ((DataPagerFieldCommandEventArgs)e).Item);
            OnPagerCommand(args);
            if (args.NewStartRowIndex >= 0)
                DataPager.SetPageProperties(args.NewStartRowIndex, args.NewMaximumRows, true);
        }
    }

    /// <summary>
    /// Mono's ObjectDataSource does not stop at a select or count method failure that the page
    /// has handled in its Selected event: it converts the missing count to a number, which throws,
    /// and hands the missing rows on as one empty row. This data source's view gives no rows then,
    /// as the page expects.
    /// </summary>
    public class PostBackObjectDataSource : ObjectDataSource
    {
        private View _view;

        protected override DataSourceView GetView(string viewName)
        {
            return _view ?? (_view = new View(this, (ObjectDataSourceView)base.GetView(viewName)));
        }

        private class View : DataSourceView
        {
            private readonly ObjectDataSourceView _inner;

            public View(IDataSource owner, ObjectDataSourceView inner) : base(owner, inner.Name)
            {
                _inner = inner;
                inner.DataSourceViewChanged += (sender, e) => OnDataSourceViewChanged(e);
            }

            public override bool CanPage { get { return _inner.CanPage; } }

            public override bool CanRetrieveTotalRowCount { get { return _inner.CanRetrieveTotalRowCount; } }

            protected override IEnumerable ExecuteSelect(DataSourceSelectArguments arguments)
            {
                try
                {
                    var rows = _inner.Select(arguments);
                    var list = rows as IList;
                    return list != null && list.Count == 1 && list[0] == null ? null : rows;
                }
                catch (InvalidCastException)
                {
                    return null;
                }
            }
        }
    }
}
