/*
 * Data source for a paged grid of journal records. Select checks the request ID and the
 * caller-supplied total count, fetches one page from the WCF service under the current session ID,
 * HTML-encodes its text and, with _reverse on, returns the journal from its end backwards.
 * SelectCount runs the same checks and returns the supplied count, so the total is never fetched
 * here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Web;
using Alrovel;
using Alrovel.Service;

[DataObject]
public class SimpleBusinesObject
{
    /// <summary>
    /// When true, page 0 maps to the last records of the journal and each page's order is flipped.
    /// </summary>
    private bool _reverse = true;

    /// <summary>
    /// A maximumRows of 0 returns an empty array without calling the service.
    /// </summary>
    [DataObjectMethod(DataObjectMethodType.Select, true)]
    public AlrovelJournalRecord[] Select(int maximumRows, int startRowIndex, string allRecordsCountValue, string requestIdValue, string userName, string password, AlrovelWcfServiceClient webService)
    {
        if (string.IsNullOrEmpty(requestIdValue))
        {
            throw new ArgumentException("requestId");
        }

        // new Guid throws FormatException for text that is not a GUID; the empty GUID is refused
        // separately.
        Guid requestId = new Guid(requestIdValue);
        if (requestId == Guid.Empty)
            throw new ArgumentException("requestId");

        if (string.IsNullOrEmpty(allRecordsCountValue))
        {
            throw new ArgumentException("allRecordsCountValue");
        }

        var allRecordsCount = int.Parse(allRecordsCountValue);

        // get maximum required rows
        if (maximumRows == 0)
        {
            return new List<AlrovelJournalRecord>().ToArray();
        }
        // Trims the last page to the records that remain: with 100 records, startRowIndex 95 and
        // maximumRows 10, maximumRows becomes 5.
        if ((startRowIndex + maximumRows) > allRecordsCount)
        {
            maximumRows = allRecordsCount - startRowIndex;
        }
        // return sorted rows
        if (this._reverse)
        {
            // Mirrors the start index from the end. With 100 records and 10 rows, start 0 becomes
            // 90 (records 90 to 99). Start 95 with 5 rows becomes 0 (records 0 to 4).
            startRowIndex = (allRecordsCount - maximumRows) - startRowIndex;
        }

        List<AlrovelJournalRecord> result;
        using (AlrovelWcfServiceClient c = new AlrovelWcfServiceClient())
        {
            // Both values are cast to uint, so they must be non-negative after the adjustments
            // above.
            result = c.GetJournalRange(System.Web.HttpContext.Current.Session.SessionID, requestId, (uint)startRowIndex, (uint)maximumRows, userName, password).ToList();
        }

        foreach (AlrovelJournalRecord item in result)
        {
            // Encoding here makes the grid show service text as literal text rather than markup.
            item.Description = HttpUtility.HtmlEncode(item.Description);
            item.EventType = HttpUtility.HtmlEncode(item.EventType);
        }

        if (this._reverse)
        {
            // Reversing after the fetch puts the highest index of the range first, which matches
            // the mirrored start index.
            result.Reverse();
        }

        return result.ToArray();
    }

    /// <summary>
    /// The total comes from the caller rather than the service, and Select uses the same value for
    /// its page arithmetic.
    /// </summary>
    public int SelectCount(string allRecordsCountValue, string requestIdValue, string userName, string password, AlrovelWcfServiceClient webService)
    {
        if (string.IsNullOrEmpty(requestIdValue))
        {
            throw new ArgumentException("requestId");
        }

        Guid requestId = new Guid(requestIdValue);
        if (requestId == Guid.Empty)
            throw new ArgumentException("requestId");

        if (string.IsNullOrEmpty(allRecordsCountValue))
        {
            throw new ArgumentException("allRecordsCountValue");
        }

        return int.Parse(allRecordsCountValue);
    }
}
