/*
 * Turns a "Slide" resource key into its slide number and the storyboard stored under that key.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Components.UI.VideoControls.AppDesktop.Help
{
    public sealed class KeyTarget
    {
        public readonly int Index;
        public readonly string Key;
        public readonly Storyboard Storyboard;

        public KeyTarget(string key, ResourceDictionary resources)
        {
            try
            {
                Key = key;
                // For "Slide12_Intro", the text before the first underscore is "Slide12", and the
                // text after "Slide" gives "12".
                string sIndex = Key.Split('_')[0].Split(new string[] { "Slide" }, StringSplitOptions.None)[1];
                Index = int.Parse(sIndex);
                Storyboard = resources[Key] as Storyboard;
            }
            catch
            {
                // On any parse or lookup failure, Index becomes -1 and Storyboard stays null.
                Index = -1;
            }
        }
    }
}
