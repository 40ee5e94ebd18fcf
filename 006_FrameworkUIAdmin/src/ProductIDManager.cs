/*
 * Works out which product is installed by reading a product code from a string value under a
 * registry key in HKEY_LOCAL_MACHINE and mapping it to a ProductType.
 */
using System;
using Microsoft.Win32;
using FrameWork.Versions.Base.CLR;

public class ProductIDManager
{
    /// <summary>
    /// Returns an empty string when the key is missing or reading throws, and null when the key
    /// exists but the value is absent or not a string.
    /// </summary>
    public static string GetProductName()
    {
        string productName = string.Empty;
        try
        {
            RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"Software\ZennoNia\Version\");
            if (rk != null)
            {
                productName = rk.GetValue("product") as string;
            }
        }
        catch
        {
            return productName;
        }

        return productName;
    }

    static bool OrdinalIgnoreCaseCompare(string a, string b)
    {
        return String.Equals(a, b, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Codes are matched in order without regard to case, so "tc1" gives frameworks_TC1. A null,
    /// empty or unlisted code gives frameworks_UNKNOWN.
    /// </summary>
    public static ProductType GetProductType()
    {
        var productName = GetProductName();
        if (OrdinalIgnoreCaseCompare(productName, "3P1")) return ProductType.frameworks_3P1;
        if (OrdinalIgnoreCaseCompare(productName, "3P2")) return ProductType.frameworks_3P2;
        if (OrdinalIgnoreCaseCompare(productName, "TC1")) return ProductType.frameworks_TC1;
        if (OrdinalIgnoreCaseCompare(productName, "TC1PRO")) return ProductType.frameworks_TC1PRO;
        if (OrdinalIgnoreCaseCompare(productName, "TC2ELITE")) return ProductType.frameworks_TC2ELITE;
        if (OrdinalIgnoreCaseCompare(productName, "TCMINIX")) return ProductType.frameworks_TCMINIX;
        if (OrdinalIgnoreCaseCompare(productName, "TC410PLUS")) return ProductType.frameworks_TC410PLUS;
        if (OrdinalIgnoreCaseCompare(productName, "TCX")) return ProductType.frameworks_TCX;
        if (OrdinalIgnoreCaseCompare(productName, "TCMINI4K")) return ProductType.frameworks_TCMINI4K;
        if (OrdinalIgnoreCaseCompare(productName, "VMC1")) return ProductType.frameworks_VMC1;
        if (OrdinalIgnoreCaseCompare(productName, "Vectar")) return ProductType.frameworks_VEC;
        if (OrdinalIgnoreCaseCompare(productName, "vPCR_SW")) return ProductType.frameworks_VPCR;
        if (OrdinalIgnoreCaseCompare(productName, "Verdi")) return ProductType.frameworks_VERDI;
        return ProductType.frameworks_UNKNOWN;
    }
}
