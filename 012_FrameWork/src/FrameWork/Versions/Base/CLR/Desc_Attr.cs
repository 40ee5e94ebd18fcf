/*
 * Marks this assembly with the namespace name; Desc_Attr then keeps one caller-supplied text
 * string.
 */
[assembly: vc.cppcli.attributes.l.CppInlineNamespace("FrameWork.Versions.Base.CLR")]

namespace FrameWork.Versions.Base.CLR
{
    public class Desc_Attr : System.Attribute
    {
        public string Text;
        public Desc_Attr(string text)
        {
            this.Text = text;
        }
    }
}
