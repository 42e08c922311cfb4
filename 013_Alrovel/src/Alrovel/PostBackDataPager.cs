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
}
