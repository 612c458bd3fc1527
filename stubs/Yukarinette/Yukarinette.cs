// Stand-in for the plug-in API of the host program (Yukarinette), whose DLL ships only with the
// host and is served by no registry. It holds only the members that the two plug-ins use.
using System.Windows.Controls;

namespace Yukarinette
{
    /// <summary>
    /// Base of a filter plug-in: the host creates it, shows its setting panel and calls Filtering
    /// with each recognised phrase.
    /// </summary>
    public abstract class IYukarinetteFilterInterface
    {
        public abstract string Name { get; }

        /// <summary>
        /// The host shows no setting panel when this returns null.
        /// </summary>
        public virtual UserControl GetSettingUserControl()
        {
            return null;
        }

        public abstract YukarinetteFilterPluginResult Filtering(string text, YukarinetteWordDetailData[] words);
    }

    /// <summary>
    /// What a filter returns: the host speaks Text.
    /// </summary>
    public class YukarinetteFilterPluginResult
    {
        public enum FilterResultType
        {
            Text,
            TextAndSpeechParams
        }

        public FilterResultType Type { get; set; }

        public string Text { get; set; }
    }

    public class YukarinetteWordDetailData
    {
    }
}
