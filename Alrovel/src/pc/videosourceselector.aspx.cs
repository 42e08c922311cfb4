/*
 * Builds a page listing video sources grouped by computer, fetched from the WCF service for the
 * signed-in user. Page_Load turns off response caching and calls ExpandSourceList. That method
 * reads the request flag, fetches the sources and adds a header row and a hidden body table per
 * computer, building each row with CreateRow. The same flag decides which service list is fetched
 * and is passed into each source click handler. Service failures become a message in ErrorMessage
 * instead of rows.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Web.SessionState;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using Alrovel;
using Alrovel.Service;
using ASP;

public class VideoSourceSelector : Page, IRequiresSessionState
{
	protected HtmlImage VideoSourceSelector_CloseButton;
	protected Table ContentTable;
	protected Label ErrorMessage;
	protected HtmlTable ErrorTable;
	protected HiddenField ComputersCount;
	protected HtmlForm form1;

	private Alrovel.SubProfile _userSubProfile;
	/// <summary>
	/// Set from the selectSourceWithRecords request parameter. It picks the service call and the
	/// empty-list message, and is embedded in onCellClick handlers.
	/// </summary>
	private bool _selectSourceWithRecords;

	protected new ProfileCommon Profile
	{
		get
		{
			return (ProfileCommon)Context.Profile;
		}
	}

	protected new global_asax ApplicationInstance
	{
		get
		{
			return (global_asax)Context.ApplicationInstance;
		}
	}


	/// <summary>
	/// ComputersCount stays "0" on every early exit, so a nonzero value means rows were built.
	/// </summary>
	private void ExpandSourceList()
	{
		ComputersCount.Value = "0";
		ErrorMessage.Text = "";

		if (!User.Identity.IsAuthenticated)
		{
			ErrorMessage.Text = Resources.Resources.Observation_UserLoggedOut;
			return;
		}

		_userSubProfile = Alrovel.SubProfileUtils.GetSubProfile(Profile, Request);

		_selectSourceWithRecords = false;
		// TryParse writes false on a missing or unparsable value, so only a parsable "true"
		// fetches the records list.
		bool.TryParse(Request.Params["selectSourceWithRecords"], out _selectSourceWithRecords);

		List<VideoSource> videoSources = null;
		try
		{
			using (AlrovelWcfServiceClient service = new AlrovelWcfServiceClient())
			{
				string userName = Profile.UserName;
				string password = Profile.Password;
				if (_selectSourceWithRecords)
				{
					videoSources = service.GetVideoSourceWithRecordsList(HttpContext.Current.Session.SessionID, userName, password).ToList();
				}
				else
				{
					videoSources = service.GetVideoSourceList(HttpContext.Current.Session.SessionID, userName, password).ToList();
				}
			}
		}
		catch (TimeoutException ex)
		{
			ErrorMessage.Text = ex.Message;
		}
		catch (FaultException<AlrovelServiceOperationException> ex)
		{
			ErrorMessage.Text = ex.Detail.Message;
		}
		catch (FaultException ex)
		{
			ErrorMessage.Text = ex.Message;
		}
		catch (Exception)
		{
			ErrorMessage.Text = Resources.Resources.Observation_js_NoConnectionMessage;
		}

		// Any caught failure leaves a message, which stops the build here with videoSources still
		// null.
		if (!string.IsNullOrEmpty(ErrorMessage.Text))
		{
			return;
		}

		List<CameraListUtils.VideoNetComputer> sortedComputers = CameraListUtils.MakeSortedComputerList(videoSources);

		if (sortedComputers.Count == 0)
		{
			ErrorMessage.Text = _selectSourceWithRecords ? Resources.Resources.NoCamerasWithRecords : Resources.Resources.NoCameras;
			return;
		}

		ComputersCount.Value = sortedComputers.Count.ToString();

		// One counter numbers computers and sources in a single sequence. A first computer with
		// two sources gets 0, its sources 1 and 2, and the next computer 3.
		int itemNumber = 0;
		foreach (CameraListUtils.VideoNetComputer computer in sortedComputers)
		{
			int currentComputerNumber = itemNumber;
			itemNumber++;

			Table sourceTable = new Table();
			// The body table is hidden and indexed by the computer's own number, which its header
			// row also passes to expandItem.
			sourceTable.ID = "ComputerBody_" + currentComputerNumber;
			sourceTable.Width = new Unit("100%");
			sourceTable.Attributes.Add("style", "display: none");

			foreach (VideoSource source in computer.VideoSources)
			{
				string cssClass = source.IsIpDevice ? "SourceListIpCameraItem" : "SourceListCameraItem";
				// The source Id, formatted with the "B" specifier, is passed as the row's url.
				string url = source.Id.ToString("B");
				TableRow sourceRow = CreateRow(false, source.Name, currentComputerNumber, itemNumber, url,
					"SourceListItem", cssClass);
				sourceTable.Rows.Add(sourceRow);
				itemNumber++;
			}

			bool showExpander = computer.VideoSources.Count > 0;
			// Computers take -1 as parent number. Sources take their computer's number, linking
			// each child row to its header.
			TableRow computerRow = CreateRow(showExpander, computer.Name, -1, currentComputerNumber,
				string.Empty, "SourceListComputerItem", "SourceListComputerItemImage");
			
			TableCell tableCell = new TableCell();
			tableCell.Width = new Unit("100%");
			tableCell.Controls.Add(sourceTable);
			TableRow computerBodyRow = new TableRow();
			computerBodyRow.Cells.Add(tableCell);

			ContentTable.Rows.Add(computerRow);
			ContentTable.Rows.Add(computerBodyRow);
		}
	}
	
	/// <summary>
	/// Returns a one-cell row wrapping a two-column table: a 40px expander cell and a linked title
	/// cell. Rows with children call expandItem. Leaf rows call onCellClick.
	/// </summary>
	private TableRow CreateRow(bool showExpander, string title, int parentItemNumber, int itemNumber, string url, string cssClass, string cssImageClass)
	{
		Table expanderTable = CameraListUtils.CreateExpanderTable(showExpander, itemNumber, cssClass);

		TableCell cell1 = new TableCell();
		cell1.Width = new Unit("40px");
		if (showExpander)
		{
			HyperLink hyperLink = new HyperLink();
			hyperLink.Attributes.Add("onclick", "expandItem(" + itemNumber + "); return false;");
			hyperLink.Controls.Add(expanderTable);
			cell1.Controls.Add(hyperLink);
		}
		else
		{
			// The bool is concatenated, so the script receives the quoted string 'True' or
			// 'False'.
			expanderTable.Attributes.Add("onclick", "onCellClick(" + itemNumber + ", '" + _selectSourceWithRecords + "');  return false;");
			cell1.Controls.Add(expanderTable);
		}


		// Leaf rows get 20 as the final title-table argument, expandable rows 0.
		Table resultTable = CameraListUtils.CreateTitleTable(title, parentItemNumber, itemNumber, url, cssClass, cssImageClass, showExpander ? 0 : 20);
		
		HyperLink resultLink = new HyperLink();
		if (showExpander)
		{
			resultLink.Attributes.Add("onclick", "expandItem(" + itemNumber + ");  return false;");
		}
		else
		{
			resultLink.Attributes.Add("onclick", "onCellClick(" + itemNumber + ", '" + _selectSourceWithRecords + "');  return false;"); 
		}
		resultLink.Controls.Add(resultTable);

		TableCell cell2 = new TableCell();
		cell2.Controls.Add(resultLink);

		TableRow row = new TableRow();
		row.Cells.Add(cell1);
		row.Cells.Add(cell2);

		Table returnValue = new Table();
		returnValue.Width = new Unit("100%");
		returnValue.Rows.Add(row);

		TableCell cell3 = new TableCell();
		cell3.Controls.Add(returnValue);

		TableRow returnRow = new TableRow();
		returnRow.Width = new Unit("100%");
		returnRow.CssClass = "SourceListRow";
		returnRow.Cells.Add(cell3);

		return returnRow;
	}

	protected void Page_Load(object sender, EventArgs e)
	{
		// An expiry already in the past plus no-cache and no-store headers keep browsers and
		// proxies from reusing the list.
		Response.Cache.SetExpires(DateTime.UtcNow.AddDays(-1d));
		Response.Cache.SetValidUntilExpires(false);
		Response.Cache.SetRevalidation(HttpCacheRevalidation.AllCaches);
		Response.Cache.SetCacheability(HttpCacheability.NoCache);
		Response.Cache.SetNoStore();

		ExpandSourceList();
	}
}
