using Framework.UI.Admin;
using FrameWork.Versions.Base.CLR;
using Xunit;

namespace Tests
{
    public class RegistrationDialogTests
    {
        // The start shows the registration dialog as a clone: a product that needs a serial must still refuse an empty one there.
        [Fact]
        public void TheShownRegistrationDialogStillRequiresASerial()
        {
            var shown = (RegistrationDialogModel)new RegistrationDialogModel(ProductCategory.LegacyHardware, false).Clone();

            Assert.False(shown.AllowContinueWithEmptySerial);
        }
    }
}
