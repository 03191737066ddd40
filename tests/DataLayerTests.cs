/*
 * Calls the data classes directly inside the hosted application, against a database the
 * constructor rebuilds for every test. The tests check the sanction list's filters and ordering,
 * the group update's counts, the level-subtree lookup and the licence lookup.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>The rules of the data classes that the page's jobs rest on, run inside the web application.</summary>
[Collection("site")]
public class DataLayerTests
{
    private readonly SiteFixture site;

    public DataLayerTests(SiteFixture site)
    {
        this.site = site;
        // Each test gets a fresh database. Applications 1 and 7 belong to employee 2 and fall on
        // this week's Monday, and 7 is already processed. Application 2 belongs to employee 3,
        // falls on Tuesday and is Forwarded. Application 5 belongs to employee 5, who reports to
        // and is sanctioned by employee 4.
        site.Database(SanctionPageTests.Company + SanctionPageTests.Application(1, 2, 0, "Pending") + SanctionPageTests.Application(2, 3, 1, "Forwarded") +
            SanctionPageTests.Application(5, 5, 0, "Pending") + SanctionPageTests.Application(7, 2, 0, "Pending", 1));
    }

    private static string Ids(object table)
    {
        return string.Join(",", ((DataTable)table).Rows.Cast<DataRow>().Select(row => row["CWH_App_Id"].ToString()));
    }

    [Fact]
    public void SanctionListKeepsToTheApproversApplicantsAndTheFilters()
    {
        // Approver 1 sanctions employees 2 and 3, so application 5 drops out. Rows sort by date
        // and then by id: Monday's 1 and 7, then Tuesday's 2.
        Assert.Equal("1,7,2", Ids(site.Host.Call(() => new CompressedWorkHoursApplicationEventData().GetCWHSanctionDetails(1, null, "All", "", "", 0, 0, new DateTime(2000, 1, 1), new DateTime(2100, 1, 1), "", "Approver", 1))));
        // With no sanctioner all four applications appear. The MM/dd/yyyy strings may drop leading
        // zeros.
        Assert.Equal("1,5,7,2", Ids(site.Host.Call(() => new CompressedWorkHoursApplicationEventData().GetCWHSanctionDetailsForSuperAdmin(1, null, "All", "", "", 0, 0, "01/01/2000", "1/1/2100", "", "SuperAdmin", 1))));
        // Level "3" has no child levels, so only employee 3, who is at level 3, and application 2
        // remain.
        Assert.Equal("2", Ids(site.Host.Call(() => new CompressedWorkHoursApplicationEventData().GetCWHSanctionDetailsForSuperAdmin(1, "3", "All", "", "", 0, 0, "01/01/2000", "01/01/2100", "", "SuperAdmin", 3))));
        // Every filter is set at once. Level 1 covers levels 1 to 3, and "C0", "arl", category 2
        // and type 1 together match only employee 3's code, name and kinds, so only application 2
        // passes.
        Assert.Equal("2", Ids(site.Host.Call(() => new CompressedWorkHoursApplicationEventData().GetCWHSanctionDetails(1, "1", "Forwarded", "C0", "arl", 2, 1, new DateTime(2000, 1, 1), new DateTime(2100, 1, 1), "", "Approver", 1))));
    }

    [Fact]
    public void GroupUpdateCountsUpdatedAndProcessedApplications()
    {
        // The selected rows go in as the XML a DataTable writes. Application 7 is already
        // processed.
        DataSet result = (DataSet)site.Host.Call(() =>
        {
            DataTable selected = new DataTable("Selected");
            selected.Columns.Add("CWH_App_Id", typeof(long));
            selected.Columns.Add("CompressedWorkHour", typeof(string));
            selected.Rows.Add(1L, "9");
            selected.Rows.Add(7L, "9");
            StringWriter xml = new StringWriter();
            selected.WriteXml(xml);
            return new CompressedWorkHoursApplicationEventData().UpdateCompressedWorkHoursSanction_Group("Rejected", "No", 1, xml.ToString());
        });
        // One row changed and one didn't.
        Assert.Equal(1, result.Tables[0].Rows[0]["UpdateCount"]);
        Assert.Equal(1, result.Tables[0].Rows[0]["ProcessedDataCount"]);
        // The changed row takes the new status and its own hours, 9. The processed row keeps
        // Pending and 10.
        Assert.Equal("Rejected|9", site.Sql("SELECT Status || '|' || CompressedWorkHour FROM CompressedWorkHours_Application WHERE CWH_App_Id = 1"));
        Assert.Equal("Pending|10", site.Sql("SELECT Status || '|' || CompressedWorkHour FROM CompressedWorkHours_Application WHERE CWH_App_Id = 7"));
    }

    [Fact]
    public void NodesOfALevelKeepToTheLevelRights()
    {
        // Level 1 with empty rights gives its whole subtree, sorted by id.
        Assert.Equal("1,2,3", site.Host.Call(() => new Rpt_Common().getNodes(1, "")));
        // Rights "1,3,4" keep 1 and 3 of that subtree. Level 4 is not a node here, so it is not
        // added.
        Assert.Equal("1,3", site.Host.Call(() => new Rpt_Common().getNodes(1, "1,3,4")));
    }

    [Fact]
    public void ShippedSchemaHoldsNoLicence()
    {
        // The database built here has no licence row for page 335, which is why the page runs stop
        // at the licence check.
        Assert.Equal(0, site.Host.Call(() => new cls_Common().CheckPageExistsInLicense(335)));
    }
}
