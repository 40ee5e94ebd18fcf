// Stand-in for the controls library's mutable pair (outside code).

namespace Components.UI.Controls
{
    public class Pair<TFirst, TSecond>
    {
    }
}
