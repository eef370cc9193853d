// 替身：代替 Microsoft Office 的 PowerPoint 互操作程序集（Microsoft.Office.Interop.PowerPoint 和
// Microsoft.Office.Core），这里没有 PowerPoint 也没有 COM。只声明 OperatePPT 用到的接口、成员和枚举，
// 没有任何实现：PowerPoint 只能在装有它的 Windows 上，换回真正的互操作程序集后才能启动。

namespace Microsoft.Office.Core
{
    /// <summary>
    /// Office 的三态值
    /// </summary>
    public enum MsoTriState
    {
        /// <summary>
        /// msoFalse is 0 and msoCTrue 1, as in Office. Office's msoTrue (-1) and the mixed and
        /// toggle values are absent.
        /// </summary>
        msoFalse,
        msoCTrue
    }

    /// <summary>
    /// Office 助手
    /// </summary>
    public interface Assistant
    {
        bool On { get; set; }
    }
}

namespace Microsoft.Office.Interop.PowerPoint
{
    using Microsoft.Office.Core;

    /// <summary>
    /// 切换效果
    /// </summary>
    public enum PpEntryEffect
    {
        /// <summary>
        /// As the only member, this is 0 here, which is PowerPoint's value for ppEffectNone.
        /// </summary>
        ppEffectCircleOut
    }

    public interface Application
    {
        Presentations Presentations { get; }
        Assistant Assistant { get; }
        SlideShowWindows SlideShowWindows { get; }
        void Quit();
    }

    public interface Presentations
    {
        Presentation Open(string FileName, MsoTriState ReadOnly, MsoTriState Untitled, MsoTriState WithWindow);
    }

    public interface Presentation
    {
        Slides Slides { get; }
        SlideShowSettings SlideShowSettings { get; }
        SlideShowWindow SlideShowWindow { get; }
        PageSetup PageSetup { get; }
        void Close();
    }

    public interface Slides
    {
        int Count { get; }
        SlideRange Range(object Index);
    }

    public interface SlideRange
    {
        SlideShowTransition SlideShowTransition { get; }
    }

    public interface SlideShowTransition
    {
        MsoTriState AdvanceOnTime { get; set; }
        float AdvanceTime { get; set; }
        PpEntryEffect EntryEffect { get; set; }
    }

    public interface SlideShowSettings
    {
        int StartingSlide { get; set; }
        int EndingSlide { get; set; }
        SlideShowWindow Run();
    }

    public interface SlideShowWindows
    {
        int Count { get; }
    }

    public interface SlideShowWindow
    {
        SlideShowView View { get; }
    }

    public interface SlideShowView
    {
        void Next();
        void Previous();
    }

    public interface PageSetup
    {
        float SlideWidth { get; }
        float SlideHeight { get; }
    }
}
