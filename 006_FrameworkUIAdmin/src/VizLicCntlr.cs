/*
 * Leases a product license through the licensing library and reports problems through dialogs
 * whose result decides whether the caller proceeds. The constructor resolves the product
 * configuration. Lease pairs every app id with every license id from that configuration and tries
 * each container of each pair until one lease succeeds, then checks the leased licenses for
 * upcoming expiry. Every failure or warning goes through ShowDialog, which in debug mode uses a
 * plain message box instead of the custom dialog.
 */
using FrameWork.Versions.Base.CLR;
using System;
using System.Windows;
using Framework.VizLic.CLR;
using System.Linq;
using System.Collections.Generic;
using FrameWork.Win32Utilities;

namespace Framework.UI.Admin
{
  public class VizLicCntlr
  {
    private readonly ProductConfig productConfig = null;

    /// <summary>
    /// Throws when no configuration exists for the product, so the other members can rely on
    /// productConfig being set.
    /// </summary>
    public VizLicCntlr(string productType)
    {
      productConfig = ProductConfigRetriever.GetProductConfig(productType);

      if (productConfig == null)
      {
        throw new NullReferenceException("Failed to resolve product config for: '" + productType + "'");
      }
    }

    public VizLicCntlr(ProductType productType)
    {
      productConfig = ProductConfigRetriever.GetProductConfig(productType);

      if (productConfig == null)
      {
        throw new NullReferenceException(string.Format("Failed to resolve product config for: '{0}'", productType));
      }
    }

    /// <summary>
    /// Returns true, false or null from the custom dialog; style decides which of its buttons are
    /// visible, and any other style throws.
    /// </summary>
    public bool? ShowDialog(bool debugMode, string title, string content, MessageBoxImage mode, MessageBoxButton style, int height)
    {
      if (debugMode)//bypass claim
      {
        // Debug path: only a Yes answer, or any answer when the icon is Exclamation, yields true;
        // choosing OK or Cancel on an Error box yields false.
        return (MessageBox.Show(content, title, style, mode, MessageBoxResult.Yes) == MessageBoxResult.Yes || mode == MessageBoxImage.Exclamation);
      }

      var dialog = new UI.Admin.LicenseFailureDialog
      {
        Height = height
      };

      dialog.Dialog_Title.Content = title;
      dialog.Dialog_Message.Text = content;

      // OK shows only the okay button, OKCancel only the exit button, YesNo the exit and retry
      // buttons.
      if (style == MessageBoxButton.OK)
      {
        dialog.OkayButton.Visibility = System.Windows.Visibility.Visible;
        dialog.ExitButton.Visibility = System.Windows.Visibility.Collapsed;
        dialog.RetryButton.Visibility = System.Windows.Visibility.Collapsed;
      }
      else if (style == MessageBoxButton.OKCancel)
      {
        dialog.ExitButton.Visibility = System.Windows.Visibility.Visible;
        dialog.OkayButton.Visibility = System.Windows.Visibility.Collapsed;
        dialog.RetryButton.Visibility = System.Windows.Visibility.Collapsed;
      }
      else if (style == MessageBoxButton.YesNo)
      {
        dialog.ExitButton.Visibility = System.Windows.Visibility.Visible;
        dialog.RetryButton.Visibility = System.Windows.Visibility.Visible;
        dialog.OkayButton.Visibility = System.Windows.Visibility.Collapsed;
      }
      else
      {
        throw new Exception("Unknown dialog config");
      }

      return dialog.ShowDialog();
    }

    /// <summary>
    /// Returns true when a license was leased, or else the value of whichever dialog ends the
    /// attempt; throws if the product is not set up for licensing and debugMode is off.
    /// </summary>
    public bool Lease(bool debugMode = false)
    {
      var shouldLicenseApp = productConfig?.SelrotoLicensing;

      if (!shouldLicenseApp.HasValue || !shouldLicenseApp.Value)
      {
        if (!debugMode)//should crash when not debugging
        {
          throw new InvalidOperationException($"{productConfig.Name} is not configured to use the Viz Licensing system.");
        }
        else
        {
          Console.ForegroundColor = ConsoleColor.Yellow;
          Console.WriteLine($"{productConfig.Name} is not configured to use the Viz Licensing system, but we are continuing anyway since the debug flag is set.");
          Console.ForegroundColor = ConsoleColor.White;
        }
      }

      try
      {
        Container container;
        VizLicenseController leased;

        // Each pass rebuilds the controllers and retries from scratch; a new pass starts only when
        // the lease-failure dialog returns null.
        while (true)
        {
          container = null;
          leased = null;
          var containers = new Dictionary<VizLicenseController, IReadOnlyList<Container>>();

          // One controller per pairing of app id and license id: 2 app ids and 3 license ids give
          // 6 controllers.
          foreach (var appid in productConfig.VizAppIds)
          {
            foreach (var license in productConfig.WibuAppIds)
            {
              var containerController = new VizLicenseController(appid, license);
              containers.Add(containerController, containerController.GetContainers());
            }
          }
          //No containers available
          if (!containers.Values.Any(x => x.Any()))
          {
            var dialogResult = ShowDialog(
              debugMode,
              "License Lease Error",
              "There are no containers available, be sure your licenses have been properly activated on this system, or that the system is able to contact a license server on the network. You can continue to use the software with a watermark.",
              MessageBoxImage.Error,
              MessageBoxButton.OKCancel,
              150);

            if (dialogResult.HasValue)
            {
              return dialogResult.Value;
            }
          }

          //get entitlements and lease
          var leasedLicenses = new List<VizLicenseInfo>();
          foreach (var controllerAndContainers in containers)//lease for all available containers
          {
            // Stops at the first success, so later controllers are not tried.
            if (leased != null && container != null)
              break;

            foreach (var currentContainer in controllerAndContainers.Value)
            {
              try
              {
                var leaseResult = controllerAndContainers.Key.Lease(currentContainer, productConfig.VizAdditionalLicenses);

                // An empty result is treated as a successful lease on this container.
                if (leaseResult.Count == 0)
                {
                  leased = controllerAndContainers.Key;
                  container = currentContainer;
                  break;
                }

                leasedLicenses.AddRange(leaseResult);
              }
              catch (Exception ex)
              {
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine($"FAILED ON CONTAINER {currentContainer.Mask}-{currentContainer.SerialNumber} FOR {controllerAndContainers.Key.App} : {controllerAndContainers.Key.License} WITH {ex.Message}");
                Console.ForegroundColor = ConsoleColor.Gray;
              }
            }
          }

          //no containers can be leased
          if (container == null)
          {
            var dialogResult = ShowDialog(
              debugMode,
              "License Lease Error",
              "We could not find an approprate license on any of the available containers. Be sure there is an available license before launching the software. You can continue to use the software with a watermark.",
              MessageBoxImage.Error,
              MessageBoxButton.YesNo,
              150);

            // Any non-null answer ends the lease attempt with false.
            if (dialogResult.HasValue)
            {
              return false;
            }

            continue;
          }

          break;
        }

        var expiringLicenses = string.Empty;
        
        //check main license app
        var license_Info = leased.GetLicenseInfo(container, leased.License);
        var d = license_Info.ExDate - DateTime.UtcNow;
        // A license that is not permanent and expires within 30 days is listed: one expiring 20
        // days from now gives TotalDays of about 20, which qualifies.
        var expiring = d.TotalDays <= 30 && (!license_Info.IsLicensePermanent);

        if (expiring)
        {
          expiringLicenses += $"{license_Info.License} expires on {license_Info.ExDate:yyyy/MM/dd}\n";
        }

        //check if alt license app
        foreach (var alt in productConfig.VizAdditionalLicenses)
        {
          // Additional ids that are also in the license id list are skipped here.
          if(productConfig.WibuAppIds.Contains(alt))
            continue;
          
          license_Info = leased.GetLicenseInfo(container, alt);
          d = license_Info.ExDate - DateTime.UtcNow;
          expiring = d.TotalDays <= 30 && (!license_Info.IsLicensePermanent);

          if (expiring)
          {
            expiringLicenses += $" {alt} expires on {license_Info.ExDate:yyyy/MM/dd}\n";
          }
        }

        // The warning's dialog result becomes the return value; with nothing expiring, or with a
        // null result, Lease returns true.
        if (!string.IsNullOrEmpty(expiringLicenses))
        {
          var license_warning = "The following licenses expire less than 30 days from now, please take action and renew the licenses to avoid interruption: \n\n " + expiringLicenses;
          var dialogResult = ShowDialog(
            debugMode,
            "License Lease Warning",
            license_warning,
            MessageBoxImage.Exclamation,
            MessageBoxButton.OK,
            500);

          if (dialogResult.HasValue)
          {
            return dialogResult.Value;
          }
        }

      }
      catch (Exception ex)
      {
        Console.WriteLine(ex.Message);
        Utilities.FrameworkDebugOutput(ex.Message, "VizLic");
        // Any exception during leasing or the expiry checks ends with this dialog's value.
        return ShowDialog(
          debugMode,
          "License Lease Error",
          "An exception has occured while trying to lease the license, please contact support. You can continue to use the software with a watermark.",
          MessageBoxImage.Error,
          MessageBoxButton.OKCancel,
          150).Value;
      }

      return true;
    }
  }
}
