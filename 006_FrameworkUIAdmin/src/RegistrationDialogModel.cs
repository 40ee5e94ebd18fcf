/*
 * Drives a serial-number registration dialog. The constructor prepares the shared registration
 * object for a product category and pre-fills the entered serial from it; Continue then validates
 * the serial the user typed. Continue either stores the serial directly or asks the subscription
 * check for days left and an error code, then branches on that code to accept, show a message,
 * open the legacy registration window, or collect user info and rerun the whole check once.
 * Read-only properties derive display text and capability flags from the registration object's
 * category and type, and the command properties wrap the public actions for binding. Every message
 * goes through one helper that picks a styled dialog or a plain message box.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Xml.Linq;

using FrameWork.Debug.CLR;
using Framework.UI;
using Framework.UI.Admin;
using Framework.UI.Commands;
using FrameWork.Versions;
using FrameWork.Versions.Base.CLR;

using Microsoft.Win32;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Input;

namespace Framework.UI.Admin
{
    public class RegistrationDialogModel : DialogModel, INotifyPropertyChanged
    {
        #region Fields
        private string _EnteredSerial;
        private Registration _Registration;
        /// <summary>
        /// Defaults to true; when true, Continue closes the dialog with OK on an empty serial
        /// instead of asking for one.
        /// </summary>
        private bool _AllowContinueWithEmptySerial = true;

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        public RegistrationDialogModel(ProductCategory productCategory, bool allowContinueWithEmptySerial = true)
        {
            // This goes through the setter, but no handler can be attached to PropertyChanged yet,
            // so no event fires here.
            AllowContinueWithEmptySerial = allowContinueWithEmptySerial;

            // Need to init 'Registration' since we might have just launched the app and have no registration object yet
            // this fixed the license hanging around bug
            Registration.InitRegistrationObject(productCategory);
            this._Registration = Registration.GetRegistrationObject();
            // The serial already stored in the registration object becomes the starting text the
            // user edits.
            this._EnteredSerial = this._Registration.SerialNumber();
        }


        #region Properties
        public string EnteredSerial
        {
            get { return _EnteredSerial; }
            // No PropertyChanged here; Continue reads the current value each time it runs, so the
            // view must have pushed its text in before the command executes.
            set { _EnteredSerial = value; }
        }

        public bool AllowContinueWithEmptySerial
        {
            get { return _AllowContinueWithEmptySerial; }
            set
            {
                if (_AllowContinueWithEmptySerial != value)
                {
                    _AllowContinueWithEmptySerial = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("AllowContinueWithEmptySerial"));
                    }
                }
            }
        }

        public Registration RegistrationObject
        {
            get { return _Registration; }
        }

        public string ProductDisplayName
        {
            get
            {
                // Reads the DescriptionAttribute on the enum field named after the current
                // category value; without one, the hard-coded default name is kept.
                var pcategory = _Registration.ProductCategory();
                var categoryField = pcategory.GetType().GetField(pcategory.ToString());
                string displayName = "TriCaster";

                var descriptionAttributeResult = (System.ComponentModel.DescriptionAttribute[])categoryField.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);
                if (descriptionAttributeResult != null && descriptionAttributeResult.Length > 0)
                {
                    displayName = descriptionAttributeResult[0].Description;
                }

                // some description IDs change the name at runtime
                if (displayName.Contains("TriCaster"))
                {
                    // Each rename depends on the folder holding the entry assembly: if its full
                    // path contains the branch's marker text, the display name is replaced. For
                    // example, a description containing the default name, run from a folder whose
                    // path contains the first marker, yields the short name.
                    DirectoryInfo directoryInfo = new DirectoryInfo(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location));
                    if (directoryInfo.FullName.Contains("VMC1"))
                    {
                        displayName = "VMC";
                    }
                }
                else if (displayName.Contains("ZennoNia NC1"))
                {
                    DirectoryInfo directoryInfo2 = new DirectoryInfo(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location));
                    if (directoryInfo2.FullName.Contains("ZennoNia NC2 IO"))
                    {
                        displayName = "ZennoNia NC2";
                    }
                }
                else
                {
                    // Reached only when the description lacks both earlier texts; the more
                    // specific text is tested first, so a description containing it never gets
                    // this folder check.
                    if (displayName.Contains("ZennoNia"))
                    {
                        DirectoryInfo directoryInfo3 = new DirectoryInfo(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location));
                        if (directoryInfo3.FullName.Contains("Selroto IO Module"))
                        {
                            displayName = "Viz IO";
                        }
                    }
                }

                return displayName;
            }
        }

        public string SerialInstructions
        {
            get
            {
                // Four categories share the first hint, JustTestImage has its own, and every other
                // category falls through to the default hint.
                var pcategory = _Registration.ProductCategory();
                if (pcategory == ProductCategory.NonrotatingReducedRedundancy ||
                    pcategory == ProductCategory.DownloadsOrBackgroundingAndKeeperRedundancy ||
                    pcategory == ProductCategory.DownloadsOrNonrotatingAndKeeperRedundancy ||
                    pcategory == ProductCategory.NC1IO)
                {
                    return "(found on your registration card and also on your ZennoNia product case)";
                }
                if (pcategory == ProductCategory.JustTestImage)
                {
                    return "(found on your product case)";
                }
                else
                {
                    return "(found in your account at store.vendor.example, or on your registration card)";
                }
            }
        }

        public bool CanUseOldRegistration
        {
            get
            {
                // True only for LegacyHardware and NC1IO; OpenOldRegistration shows an error
                // instead of the legacy window when this is false.
                return _Registration.ProductCategory() == ProductCategory.LegacyHardware || _Registration.ProductCategory() == ProductCategory.NC1IO;
            }
        }
        public bool SupportsLicenseCreationForm
        {
            get
            {
                // The exact complement of CanUseOldRegistration: when Continue gets
                // NoActiveLicenseForSerial, legacy categories go straight to the legacy window and
                // every other category goes to the user-info form.
                return !this.CanUseOldRegistration;
            }
        }
        /// <summary>
        /// Continue checks this to keep a prefixed serial without probing for hardware; the result
        /// combines tests on both the registration's category and its product type.
        /// </summary>
        public bool IsSwOnlyProduct
        {
            get
            {
                bool result = 
                    this._Registration.ProductCategory() == ProductCategory.DownloadsOrBackgroundingAndKeeperRedundancy ||
                    _Registration.ProductCategory() == ProductCategory.DownloadsOrNonrotatingAndKeeperRedundancy ||
                    _Registration.ProductCategory() == ProductCategory.NonrotatingReducedRedundancy ||
                    _Registration.ProductCategory() == ProductCategory.TrialVersion ||
                    _Registration.ProductCategory() == ProductCategory.LiveMountOnly ||
                    _Registration.ProductCategory() == ProductCategory.JustTestImage ||
                    this._Registration.ProductType() == ProductType.VS4000;
                bool isVs4000SW = this._Registration.ProductType() == ProductType.VS4000SW;
                bool flag2 = (this._Registration.ProductType() == ProductType.VWSA1 || this._Registration.ProductType() == ProductType.VWSB1 || this._Registration.ProductType() == ProductType.VWSC1);
                bool flag3 = (this._Registration.ProductType() == ProductType.VCC401 || this._Registration.ProductType() == ProductType.VCC502);
                return this._Registration.ProductType() == ProductType.HMS || this._Registration.ProductType() == ProductType.HM3 ||
                    this._Registration.ProductType() == ProductType.HM2 || flag2 || flag3 || isVs4000SW || result == false;
            }
        }
        public bool SendUserInfoToWowza
        {
            get
            {
                // True only for LiveMountOnly; Continue then widens the user-info destination from
                // the single vendor target to all targets.
                return _Registration.ProductCategory() == ProductCategory.LiveMountOnly;
            }
        }

        /// <summary>
        /// Picks between the templated styled dialog and a plain MessageBox in OpenMsgBox, and in
        /// Continue decides whether the user-info form is offered at all.
        /// </summary>
        private bool _ZennoNiaStylesSupported = true;
        public bool ZennoNiaStylesSupported
        {
            get { return _ZennoNiaStylesSupported; }
            set { _ZennoNiaStylesSupported = value; }
        }
        #endregion

        #region Commands
        public void UseOldRegistration()
        {
            // The dialog closes with OK only when the legacy window returned true; a cancel, or a
            // category without legacy support, leaves it open.
            if (this.OpenOldRegistration())
            {
                this.Ok();
            }
        }
        public void VisitStore()
        {
            Process.Start("https://store.vendor.example");
        }
        public ICommand UseOldRegistrationCommand
        {
            get
            {
                // Each read builds a new DelegateCommand, so a binding that reads the property
                // twice gets two distinct command instances.
                return new DelegateCommand(new Action(this.UseOldRegistration));
            }
        }
        public ICommand VisitStoreCommand
        {
            get
            {
                return new DelegateCommand(new Action(this.VisitStore));
            }
        }
        public ICommand ContinueCommand
        {
            get
            {
                return new DelegateCommand(new Action(Continue));
            }
        }
        public ICommand KeyboardOptionsCommand
        {
            get
            {
                return new DelegateCommand(new Action(KeyboardOptions));
            }
        }
        #endregion

        public void Continue()
        {
            // Set after the user-info form has been shown once, so a second
            // NoActiveLicenseForSerial result reports failure instead of showing the form again.
            bool flag = false;
            // Set only when user info was sent, which makes the loop run the whole check again
            // with the same serial.
            bool shouldRestartContinue = false;

            do
            {
                shouldRestartContinue = false;
                // An empty serial never reaches the server check: it either closes with OK or
                // shows a message, depending on AllowContinueWithEmptySerial.
                if (string.IsNullOrEmpty(this.EnteredSerial))
                {
                    if (this.AllowContinueWithEmptySerial)
                    {
                        this.Ok();
                        return;
                    }
                    else
                    {
                        this.OpenMsgBox("Requires Serial", string.Format(
                            "Serial number required for {0}. Please enter your serial number."
                            , this.ProductDisplayName));
                        return;
                    }                    
                }
                // num holds the days left and stays 0 when the subscription check isn't run. The
                // error code starts at OK, so the two paths that store the serial directly fall
                // through to the OK branch below with num 0.
                int num = 0;
                ZennoNiaLrsError zennoNiaLrsError = ZennoNiaLrsError.OK;
                string errorDescription = null;
                bool flag2 = false;
                // The finally block clears the wait cursor, so it resets whether the check returns
                // or throws.
                Mouse.OverrideCursor = Cursors.Wait;
                try
                {
                    // Serials with this prefix, matched ignoring case, are stored locally without
                    // the subscription check. They are kept only if the serial names one of three
                    // module codes, the product counts as software-only, or the hardware probe
                    // succeeds.
                    if (this.EnteredSerial.StartsWith("AVTS", StringComparison.OrdinalIgnoreCase))
                    {
                        this._Registration.SetSerialNumber(this.EnteredSerial);
                        if (flag2 || this.EnteredSerial.Contains("NC1IO") ||
                            this.EnteredSerial.Contains("NC2IO") ||
                            this.EnteredSerial.Contains("3PLAYPRO") ||
                            this.IsSwOnlyProduct ||
                            FrameWork.Win32Utilities.Utilities.HasZennoNiaHardware())
                        {
                            this._Registration.SetSerialNumber(this.EnteredSerial);
                        }
                        else
                        {
                            // The registration is wiped before the message, so the rejected serial
                            // isn't left stored.
                            this._Registration.NukeRegistration();
                            this.OpenMsgBox("Hardware Not Detected", "ZennoNia Hardware Not Detected. Please contact ZennoNia customer support. http://www.vendor.example/contact-us.html");
                            return;
                        }
                    }
                    else
                    {
                        // Checking if already registered SuteFile. If so just replace the serial number.
                        if (this._Registration.IsRegistered() && !WindowsLock.ShouldWindowsBeLocked())
                        {
                            // When already registered and the lock check says Windows need not be
                            // locked, the serial is replaced with no server call.
                            this._Registration.SetSerialNumber(this.EnteredSerial);
                        }
                        else
                        {
                            string errorText = null;
                            // Returns the days left and reports the outcome through the error
                            // code; errorText, when present, is parsed as XML with an error child
                            // element.
                            num = ZennoNiaSubscriptionCheck.GetDaysLeft( this.EnteredSerial, this._Registration.HardwareId(), out zennoNiaLrsError, out errorText);

                            if (!String.IsNullOrEmpty(errorText))
                            {
                                try
                                {
                                    XElement element = XElement.Parse(errorText);
                                    // A missing error element and a parse failure both produce the
                                    // same fallback text; e.g. an element whose text is 'invalid
                                    // serial' becomes 'Invalid serial' after the first-character
                                    // uppercase step.
                                    errorDescription = element.Element("error") == null ? "Error Message was in an unexpected format" : (string)element.Element("error");

                                    if (!String.IsNullOrEmpty(errorDescription))
                                    {
                                        errorDescription = errorDescription[0].ToString().ToUpper() + errorDescription.Substring(1); // ToUpper first character
                                    }
                                }
                                catch
                                {
                                    errorDescription = "Error Message was in an unexpected format";
                                }
                            }                                
                        }
                    }
                }
                catch
                {
                }
                finally
                {
                    Mouse.OverrideCursor = null;
                }

                // Test mode is checked before any license outcome and closes with OK regardless of
                // the error code.
                if (this._Registration.IsAvTestMode())
                {
                    MessageBox.Show("AV Test Mode.");
                    this.Ok();
                    return;
                }
                if (zennoNiaLrsError == ZennoNiaLrsError.LicenseNotValidForDevice)
                {
                    this._Registration.NukeRegistration();
                    this.OpenMsgBox("Conflict", "Serial number already registered to another machine. Please contact ZennoNia customer support. http://www.vendor.example/contact-us.html");
                    return;
                }                
                if (zennoNiaLrsError == ZennoNiaLrsError.NoActiveLicenseForSerial)
                {
                    // Clearing the sent marker means the later has-been-sent check reflects only
                    // this attempt.
                    UserInfoDialogModel.ClearHasUserInfoBeenSent();
                    if (!this.SupportsLicenseCreationForm)
                    {
                        if (this.OpenOldRegistration(this.EnteredSerial))
                        {
                            this.Ok();
                        }
                        return;
                    }
                    // The first pass offers the user-info form; once flag is set, a repeated
                    // NoActiveLicenseForSerial is treated as failed license creation.
                    if (!flag)
                    {
                        if (this.ZennoNiaStylesSupported)
                        {
                            UserInfoDestination destination = UserInfoDestination.ZennoNia;
                            if (this.SendUserInfoToWowza)
                            {
                                destination = UserInfoDestination.All;
                            }
                            UserInfoDialogModel.OpenDialogAndSendUserInfo(
                                this.EnteredSerial, 
                                this.RegistrationObject.HardwareId(), 
                                destination);

                            // If the info was sent, the loop reruns the check expecting a license
                            // now; otherwise the legacy window is tried. The continue jumps to the
                            // while test, so with nothing sent the method ends after that attempt.
                            if (UserInfoDialogModel.HasUserInfoBeenSentToZennoNia())
                            {
                                shouldRestartContinue = true;
                            }
                            else
                            {
                                if (this.OpenOldRegistration(this.EnteredSerial))
                                {
                                    this.Ok();
                                }
                            }
                            flag = true;
                            continue;                            
                        }
                        else
                        {
                            this.Ok();
                            return;
                        }
                    }
                    else
                    {
                        this.OpenMsgBox("License creation failed", "Failed to create license. Check that the serial number was entered correctly, or please contact ZennoNia customer support. http://www.vendor.example/contact-us.html");
                        return;
                    }
                }
                if (zennoNiaLrsError == ZennoNiaLrsError.SubscriptionExpired)
                {
                    this._Registration.SetRegistrationTimeout(0);
                    this.OpenMsgBox("Subscription Expired", "This system has no time remaining on its subscription. Please check your account at https://store.vendor.example/ .");
                    return;
                }
                // These outcomes fall back to the legacy window, which for categories without
                // legacy support shows a license error instead.
                if (zennoNiaLrsError == ZennoNiaLrsError.ServerUnavailable ||
                    zennoNiaLrsError == ZennoNiaLrsError.RequiresLegacyRegistration ||
                    zennoNiaLrsError == ZennoNiaLrsError.UnknownError)
                {
                    if (this.OpenOldRegistration(this.EnteredSerial))
                    {
                        this.Ok();
                    }
                    return;                    
                }

                // GracePeriod is handled exactly like OK; the days from the check become the
                // registration timeout.
                if (zennoNiaLrsError == ZennoNiaLrsError.OK || zennoNiaLrsError == ZennoNiaLrsError.GracePeriod)
                {
                    if (!this._Registration.SetSerialNumber(this.EnteredSerial))
                    {
                        this.OpenMsgBox("Bad serial", string.Format("Registration object rejected Serial {0} for product category {1}. Please contact ZennoNia customer support. http://www.vendor.example/contact-us.html", this.EnteredSerial, this.ProductDisplayName));
                        return;
                    }
                    this._Registration.SetRegistrationTimeout(num);
                    // If the serial and timeout still leave it unregistered, the legacy window is
                    // the last attempt; when that fails the method returns without closing the
                    // dialog.
                    if (this._Registration.IsRegistered())
                    {
                        this.Ok();
                        return;
                    }
                    if (this.OpenOldRegistration(this.EnteredSerial))
                    {
                        this.Ok();
                        return;
                    }
                }
                else
                {
                    this.OpenMsgBox("License Error", "There was an error checking your license. Please contact ZennoNia customer support. http://www.vendor.example/contact-us.html");
                }

            } while (shouldRestartContinue);

        }
        public override object Clone()
        {
            // Builds a fresh model from the current category and the empty-serial setting, so the
            // entered text and the styles flag are not carried over; the constructor reloads the
            // stored serial instead.
            return new RegistrationDialogModel(this.RegistrationObject.ProductCategory(), this.AllowContinueWithEmptySerial);
        }

        #region Private Members
        private void OpenMsgBox(string title, string message)
        {
            // Styled dialogs open through the base TemplatedDialog; otherwise a plain MessageBox
            // shows the message with the title as caption.
            if (this.ZennoNiaStylesSupported)
            {
                DialogModel.OpenDialog(new Components.UI.WindowedControls.MessageDialogModel(title, message), base.TemplatedDialog);
            }
            else
            {
                MessageBox.Show(message, title);
            }
        }
        private void KeyboardOptions()
        {
            // Runs control with input.dll as its argument, which opens the Control Panel's text
            // input settings.
            SystemUtilities.RunCommandLine("control", "input.dll");
        }
        private bool OpenOldRegistration(string serialToUse = null)
        {
            bool result = false;
            // Only legacy categories get the window; others log and show an error, and the false
            // result tells callers not to close with OK.
            if (this.CanUseOldRegistration)
            {
                using (RegistrationWindow registrationWindow = new RegistrationWindow())
                {
                    if (serialToUse != null) 
                    {
                        registrationWindow.SetSerialNumberText(serialToUse);
                    }
                    registrationWindow.SetMaskEnabled(false);
                    bool? dialogResult = registrationWindow.ShowDialog();
                    bool flag2 = true;
                    // ShowDialog returns a nullable bool, so only an explicit true counts; null or
                    // false leaves result false.
                    if (dialogResult.GetValueOrDefault() == flag2 & dialogResult.HasValue)
                    {
                        result = true;
                    }
                }
            }
            else
            {
                DebugOut.FrameworkDebugOutput("Can't use old registration", "Reg");
                this.OpenMsgBox("License Error", "There was an error checking your license. Please check your network connection and system clock or contact ZennoNia customer support. http://www.vendor.example/contact-us.html");
            }
            return result;
        }
        #endregion
    }
}
