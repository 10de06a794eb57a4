/*
 * Checks that ApplyEditChanges copies the edit fields' text back into the page's properties, and
 * that it does nothing when no group was built.
 */
using EPiServer.Core;
using PageTypeBuilderUI.CustomProperties;
using System.Web.UI.WebControls;
using Xunit;

namespace Tests
{
    public class SavingTests
    {
        [Fact]
        public void WritesEditedValuesIntoThePageProperties()
        {
            var page = Pages.Create(typeof(EditFormTests.AddressPage), new PropertyString { Name = "Address-Street", Value = "Main St" }, new PropertyString { Name = "Address-Phone" }, new PropertyLongString { Name = "Address-Notes" });
            // Each member's field is found by its control ID, the group and member names joined by
            // "_", and then its "Value" text box.
            var control = Pages.Edit<PropertyGroupPropertyControl>(page, "Address_Container");
            ((TextBox)control.FindControl("Address_Street").FindControl("Value")).Text = "High St";
            ((TextBox)control.FindControl("Address_Notes").FindControl("Value")).Text = "Gate";

            control.ApplyEditChanges();

            Assert.Equal("High St", page.Property["Address-Street"].Value);
            Assert.Equal("Gate", page.Property["Address-Notes"].Value);
        }

        [Fact]
        public void DoesNothingWhenNoGroupWasBuilt()
        {
            var control = Pages.Edit<PropertyGroupPropertyControl>(new PageData(), "Address_Container");

            // Passes as long as no exception is thrown.
            control.ApplyEditChanges();
        }
    }
}
