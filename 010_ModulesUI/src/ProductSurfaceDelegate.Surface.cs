/*
 * SurfaceBank is a value-type key made of product, surface, row type and bank, used to find
 * input-name lists. Equality ignores case in its three strings, and the hash lowercases them, so
 * keys that differ only in case find the same dictionary entry.
 */
namespace Modules.UI
{
    public struct SurfaceBank
    {
        public readonly string Product;
        public readonly string Surface;
        public readonly string RowType;
        public readonly int Bank;
        public SurfaceBank(string product, string surface, string rowType, int bank)
        {
            Product = product;
            Surface = surface;
            RowType = rowType;
            Bank = bank;
        }

        /// <summary>
        /// Equal only when the banks match and all three strings match under OrdinalIgnoreCase.
        /// </summary>
        public static bool operator ==(SurfaceBank b1, SurfaceBank b2)
        {
            return b1.Bank == b2.Bank && string.Equals(b1.Product, b2.Product, System.StringComparison.OrdinalIgnoreCase) && string.Equals(b1.Surface, b2.Surface, System.StringComparison.OrdinalIgnoreCase) && string.Equals(b1.RowType, b2.RowType, System.StringComparison.OrdinalIgnoreCase);
        }

        public static bool operator !=(SurfaceBank b1, SurfaceBank b2)
        {
            return !(b1.Bank == b2.Bank && string.Equals(b1.Product, b2.Product, System.StringComparison.OrdinalIgnoreCase) && string.Equals(b1.Surface, b2.Surface, System.StringComparison.OrdinalIgnoreCase)) || !string.Equals(b1.RowType, b2.RowType, System.StringComparison.OrdinalIgnoreCase);
        }
        public override bool Equals(object obj)
        {
            return obj is SurfaceBank && this == (SurfaceBank)obj;
        }

        /// <summary>
        /// Combines the lowercased strings and the bank as (((13*7+h1)*7+h2)*7+h3)*7+bank. If any
        /// string is null, it returns 13 for every such key.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 13;
            if (Product == null || Surface == null || RowType == null)
                return hash;

            hash = hash * 7 + Product.ToLower().GetHashCode();
            hash = hash * 7 + Surface.ToLower().GetHashCode();
            hash = hash * 7 + RowType.ToLower().GetHashCode();
            hash = hash * 7 + Bank.GetHashCode();
            return hash;
        }
    }
}
