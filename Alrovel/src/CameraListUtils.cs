/*
 * Builds the data and WebForms controls for a two-level camera tree. MakeSortedComputerList groups
 * service video sources by owner into VideoNetComputer nodes and sorts both levels by name. The
 * three Create methods each build a one-row table for an item's expander, tri-state checkbox or
 * title. Every control ID ends with the item number, and hidden fields carry per-item state
 * (expanded flag, checked flag, parent item number and the item's data string), so the parts of
 * one item can be matched in the rendered page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

public static class CameraListUtils
{
    /// <summary>
    /// Groups by OwnerId, taking the OwnerName of the first source seen for each owner; each source
    /// triggers a linear search of the groups so far. Computers are then sorted by name, and each
    /// computer's sources by name, both without regard to case. An empty input gives an empty list;
    /// a null one throws.
    /// </summary>
    public static List<VideoNetComputer> MakeSortedComputerList(List<Alrovel.Service.VideoSource> videoSources)
    {
        if(videoSources == null)
        {
            throw new ArgumentNullException("videoSources");
        }

        var sorted = new List<VideoNetComputer>();

        foreach (var videoSource in videoSources)
        {
            var videoNetComputer = sorted.FirstOrDefault(item => item.Guid == videoSource.OwnerId);
            if (videoNetComputer == null)
            {
                videoNetComputer = new VideoNetComputer(videoSource.OwnerName, videoSource.OwnerId);              
                sorted.Add(videoNetComputer);
            }

            videoNetComputer.VideoSources.Add(videoSource);
        }

        sorted.Sort(new TwoComputerComparer());

        foreach (var videoNetComputer in sorted)
        {
            videoNetComputer.VideoSources.Sort(new TwoCameraComparer());
        }

        return sorted;
    }

    /// <summary>
    /// Row of three cells: a collapse image hidden at first, an expand image shown only when
    /// showExpander is true, and a hidden field starting at "false". For itemNumber 4 the IDs are
    /// collapseButton_4, expandButton_4 and expandedStateField_4.
    /// </summary>
    public static Table CreateExpanderTable(bool showExpander, int itemNumber, string cssClass)
    {
        //collapse button
        var collapseButton = new HtmlImage
        {
            ID = "collapseButton_" + itemNumber,
            Src = "../pics/collapse1.png"
        };
        collapseButton.Attributes.Add("style", "display: none");
        var collapseButtonCell = new TableCell();
        collapseButtonCell.Controls.Add(collapseButton);

        // expand button
        var expandButton = new HtmlImage
        {
            ID = "expandButton_" + itemNumber,
            Src = "../pics/expand1.png"
        };
        expandButton.Attributes.Add("style", showExpander ? "display: inline" : "display: none");

        var expandButtonCell = new TableCell();
        expandButtonCell.Controls.Add(expandButton);

        var expandField = new HiddenField
        {
           ID = "expandedStateField_" + itemNumber,
           Value = false.ToString().ToLower()
        };

        var expandFieldCell = new TableCell();
        expandFieldCell.Controls.Add(expandField);

        var row = new TableRow { HorizontalAlign = HorizontalAlign.Right };
        row.Cells.Add(collapseButtonCell);
        row.Cells.Add(expandButtonCell);
        row.Cells.Add(expandFieldCell);

        var table = new Table {Width = new Unit("100%"), CssClass = cssClass};
        table.Rows.Add(row);

        return table;
    }

   /// <summary>
   /// Holds three images, of which at most one is shown: the checked one when isChecked, the
   /// unchecked one otherwise, and the half-checked one always hidden at first. The state field
   /// holds "1" or "0", and parentField stores parentItemNumber to link this item to its parent
   /// item.
   /// </summary>
   public static Table CreateCheckboxTable(bool showCheckBox, int parentItemNumber, int itemNumber, bool isChecked, string cssClass)
   {
        // checked checkbox
        var checkedCheckbox = new HtmlImage
        {
            ID = "checkedCheckbox_" + itemNumber
        };
        // The source is set as a raw attribute, with a page-relative path unlike the "../pics"
        // path of the expander images.
        checkedCheckbox.Attributes.Add("src", "pics/checkbox1.png");
        checkedCheckbox.Attributes.Add("style", isChecked ? "display: inline" : "display: none");

        var checkedCheckboxCell = new TableCell();
        checkedCheckboxCell.Controls.Add(checkedCheckbox);
  
        // unchecked checkbox
        var uncheckedCheckbox = new HtmlImage
        {
            ID = "uncheckedCheckbox_" + itemNumber
        };
        uncheckedCheckbox.Attributes.Add("src", "pics/checkbox.png");
        uncheckedCheckbox.Attributes.Add("style", !isChecked ? "display: inline" : "display: none");

        var uncheckedCheckboxCell = new TableCell();
        uncheckedCheckboxCell.Controls.Add(uncheckedCheckbox);
        
        // half-checked checkbox
        var middleCheckedCheckbox = new HtmlImage
        {
            ID = "middleCheckedCheckbox_" + itemNumber
        };
        middleCheckedCheckbox.Attributes.Add("src", "pics/checkbox2.png");
        middleCheckedCheckbox.Attributes.Add("style", "display: none");

        var middleCheckedCheckboxCell = new TableCell();
        middleCheckedCheckboxCell.Controls.Add(middleCheckedCheckbox);

        var checkedField = new HiddenField
        {
            ID = "checkedStateField_" + itemNumber,
            Value = isChecked ? "1" : "0"
        };

        var checkedFieldCell = new TableCell();
        checkedFieldCell.Controls.Add(checkedField);

        var parentField = new HiddenField
        {
            ID = "parentField_" + itemNumber,
            Value = parentItemNumber.ToString()
        };

        var parentFieldCell = new TableCell();
        parentFieldCell.Controls.Add(parentField);

        // create row
        var row = new TableRow { HorizontalAlign = HorizontalAlign.Right };
        row.Cells.Add(checkedCheckboxCell);
        row.Cells.Add(uncheckedCheckboxCell);
        row.Cells.Add(middleCheckedCheckboxCell);
        row.Cells.Add(checkedFieldCell);
        row.Cells.Add(parentFieldCell);

        var table = new Table { Width = new Unit("100%"), CssClass = cssClass };
        table.Rows.Add(row);

        return table;
   }

    /// <summary>
    /// Four cells: an empty cell whose width of paddingLeft pixels sets the indent, an image cell
    /// styled by cssImageClass, the title followed by an empty subItemsLabel_ label, and a hidden
    /// sourceData_ field holding data.
    /// </summary>
    public static Table CreateTitleTable(string title, int  parentItemNumber, int itemNumber, string data, 
        string cssClass, string cssImageClass, int paddingLeft)
    {
        var levelCell = new TableCell { Width = new Unit(paddingLeft + "px") };

        var imageBox = new Image { ImageUrl = "~/pics/trans.gif"};

        var imageCell = new TableCell { CssClass = cssImageClass };
        imageCell.Controls.Add(imageBox);
                
        var titleLabel = new Label { Text = title };
        titleLabel.Style.Add("padding-left", "6px");
        
        // Gets no text here; its ID ties it to the item.
        var label = new Label
        {
            ID = "subItemsLabel_" + itemNumber
        };

        var labelCell = new TableCell();
        labelCell.Controls.Add(titleLabel);
        labelCell.Controls.Add(label);

        var itemDataField = new HiddenField
        {
            ID = "sourceData_" + itemNumber,
            Value = data
        };

        var dataCell = new TableCell();
        dataCell.Controls.Add(itemDataField);

        var row = new TableRow();
        row.Cells.Add(levelCell);
        row.Cells.Add(imageCell);
        row.Cells.Add(labelCell);
        row.Cells.Add(dataCell);

        var table = new Table { Width = new Unit("100%"), CssClass = cssClass };
        table.Rows.Add(row);

        return table;
    }

    #region Nested type: TwoCameraComparer

    /// <summary>
    /// Orders sources by Name without regard to case, using the current culture.
    /// </summary>
    class TwoCameraComparer : IComparer<Alrovel.Service.VideoSource>
    {
        int IComparer<Alrovel.Service.VideoSource>.Compare(Alrovel.Service.VideoSource videoSource1, Alrovel.Service.VideoSource videoSource2)
        {
            return string.Compare(videoSource1.Name, videoSource2.Name, true);
        }
    }

    #endregion

    #region Nested type: TwoComputerComparer

    /// <summary>
    /// Orders computers by Name without regard to case, using the current culture.
    /// </summary>
    class TwoComputerComparer : IComparer<VideoNetComputer>
    {
        int IComparer<VideoNetComputer>.Compare(VideoNetComputer computer1, VideoNetComputer computer2)
        {
            return string.Compare(computer1.Name, computer2.Name, true);
        }
    }

    #endregion

    #region Nested type: VideoNetComputer

    /// <summary>
    /// Tree node for one owner. Name and Guid are fixed at construction, while VideoSources starts
    /// empty and is filled by MakeSortedComputerList.
    /// </summary>
    public class VideoNetComputer
    {
        readonly string _name;
        readonly Guid _guid;

        public VideoNetComputer(string name, Guid guid)
        {
            _name = name;
            _guid = guid;
            VideoSources = new List<Alrovel.Service.VideoSource>();
        }

        public string Name
        {
            get { return _name; }
        }

        public Guid Guid
        {
            get { return _guid; }
        }

        public List<Alrovel.Service.VideoSource> VideoSources { get; set; }
    }

    #endregion
}
