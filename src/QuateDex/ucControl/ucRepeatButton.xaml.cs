/*
 * Implements a WPF toggle button whose on/off state is the string Switch, where "y" means on and
 * any other value is shown as off. Dependency property callbacks copy each property onto the named
 * XAML parts grid, textBlock and image, and a change of Switch swaps the background, text and
 * foreground between their selected and unselected values. A left click runs mouseDown, which
 * first switches off the other buttons sharing its GroupName, then flips Switch and raises the
 * bubbling IsOpened or IsClosed routed event. Three static dictionaries, shared by every instance,
 * index buttons by GroupName, IdTag and GroupIdTag, and are kept current only by the matching
 * property-changed callbacks. IsResume and a mouse-leave while the button is held turn the button
 * back off without raising any event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;

namespace QuateDex.ucControl
{
    /// <summary>
    /// ucRepeatButton.xaml 的交互逻辑
    /// </summary>
    public partial class ucRepeatButton : UserControl
    {
        /// <summary>
        /// Moves the text element's context menu out of the visual tree into the shared static
        /// field, so it only appears while IsModifyText is true.
        /// </summary>
        public ucRepeatButton()
        {
            InitializeComponent();
            // Each construction overwrites the static Instance, so it refers to the myInstance
            // element of the most recently built button.
            Instance = myInstance;
            // The static contextMenu is overwritten by every new button, so all buttons end up
            // sharing the menu taken from the last one constructed.
            contextMenu = textBlock.ContextMenu;
            textBlock.ContextMenu = null;
        }
        #region group
        /// <summary>
        /// key:分组名
        /// 分组名与组的映射
        /// </summary>
        private static Dictionary<string, List<ucRepeatButton>> _dicGroupNameToList = new Dictionary<string, List<ucRepeatButton>>();

        /// <summary>
        /// Maps a GroupName to its member buttons; mouseDown reads it to switch off the other
        /// members, which gives radio-button behaviour within a group.
        /// </summary>
        public static Dictionary<string, List<ucRepeatButton>> DicGroupNameToList
        {
            get { return _dicGroupNameToList; }
        }
        
        /// <summary>
        /// Key: IdTag （ucRepeatButton）
        /// ID标签与 ucRepeatButton 的映射
        /// </summary>
        private static Dictionary<string, ucRepeatButton> _dicIdTagToRepeatButton = new Dictionary<string, ucRepeatButton>();
        /// <summary>
        /// Maps an IdTag to the one button holding it; CoerceIdTag uses it to refuse a tag that a
        /// different button already owns.
        /// </summary>
        public static Dictionary<string, ucRepeatButton> DicIdTagToRepeatButton
        {
            get { return _dicIdTagToRepeatButton; }
        }

        /// <summary>
        /// 临时分组
        /// 组标签与组的映射
        /// 在一个组中激发命令其他组不响应，通过GroupIdTag 设置组名
        /// 如果组标签没有值则只有一个组，组标签有值表示有多个组
        /// 为了兼容现有组功能
        /// KEY:GroupIdTag
        /// VALUE：ucRepeatButton
        /// </summary>
        private static Dictionary<string, List<ucRepeatButton>> _dicGroupIdTagToListRepeatButton = new Dictionary<string, List<ucRepeatButton>>();
        /// <summary>
        /// Filled and emptied only by OnGroupIdTagPropertyChanged; each list contains the buttons
        /// whose GroupIdTag currently equals the key.
        /// </summary>
        public static Dictionary<string, List<ucRepeatButton>> DicGroupIdTagToListRepeatButton
        {
            get { return _dicGroupIdTagToListRepeatButton; }
        }

        #endregion

        #region Property

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given name only when at least one handler is attached.
        /// </summary>
        protected void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private static object dic = new object();

        /// <summary>
        /// ID标签（唯一标示符）
        /// value：带显示的类型
        /// </summary>
        public string IdTag
        {
            get { return (string)GetValue(IdTagProperty); }
            set { SetValue(IdTagProperty, value); }
        }
        /// <summary>
        /// WPF runs IsValidIdTag, then CoerceIdTag, then OnIdTagPropertyChanged, so a duplicate tag
        /// reaches the changed callback as null and is never registered. Example: button A sets "K"
        /// and gets K→A; button B then sets "K", and B's effective IdTag becomes null.
        /// </summary>
        public static readonly DependencyProperty IdTagProperty =
            DependencyProperty.Register("IdTag", typeof(string), typeof(ucRepeatButton),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None, OnIdTagPropertyChanged, CoerceIdTag), IsValidIdTag);

        /// <summary>
        /// 临时分组Tag
        /// </summary>
        public string GroupIdTag
        {
            get { return (string)GetValue(GroupIdTagProperty); }
            set { SetValue(GroupIdTagProperty, value); }
        }
        /// <summary>
        /// No coercion here, so any number of buttons may share a GroupIdTag; each one is added to
        /// that tag's list.
        /// </summary>
        public static readonly DependencyProperty GroupIdTagProperty =
            DependencyProperty.Register("GroupIdTag", typeof(string), typeof(ucRepeatButton),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None, OnGroupIdTagPropertyChanged));

        /// <summary>
        /// 释放时是否恢复默认值
        /// </summary>
        public bool IsResume
        {
            get { return (bool)GetValue(IsResumeProperty); }
            set { SetValue(IsResumeProperty, value); }
        }
        /// <summary>
        /// When true, releasing the left button (or leaving with it held) sets Switch back to "n",
        /// making the button momentary; no IsClosed event is raised for that reset.
        /// </summary>
        public static readonly DependencyProperty IsResumeProperty =
            DependencyProperty.Register("IsResume", typeof(bool), typeof(ucRepeatButton), new PropertyMetadata(false));

        /// <summary>
        ///  组标签（根据相同组标签，实现互斥按钮）
        /// </summary>
        public string GroupName
        {
            get { return (string)GetValue(GroupNameProperty); }
            set { SetValue(GroupNameProperty, value); }
        }
        /// <summary>
        /// The default "" is skipped by OnGroupNameChanged, so a button belongs to no group until a
        /// non-empty name is set.
        /// </summary>
        public static readonly DependencyProperty GroupNameProperty =
            DependencyProperty.Register("GroupName", typeof(string), typeof(ucRepeatButton),
            new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.AffectsRender, OnGroupNameChanged));

        /// <summary>
        /// 开关 y/n
        /// </summary>
        public string Switch
        {
            get { return (string)GetValue(SwitchProperty); }
            set { SetValue(SwitchProperty, value); }
        }
        /// <summary>
        /// Compared by exact string: only "y" applies the selected look, and every other value, "n"
        /// included, applies the unselected look.
        /// </summary>
        public static readonly DependencyProperty SwitchProperty =
            DependencyProperty.Register("Switch", typeof(string), typeof(ucRepeatButton),
            new FrameworkPropertyMetadata("n", FrameworkPropertyMetadataOptions.AffectsRender, OnRectangleColorChanged));

        /// <summary>
        /// 再次点击
        /// </summary>
        public bool HasRepeat
        {
            get { return (bool)GetValue(HasRepeatProperty); }
            set { SetValue(HasRepeatProperty, value); }
        }
        /// <summary>
        /// Only matters when Switch is already "y": without it a further click leaves the button on
        /// and raises nothing; with it the click raises IsClosed.
        /// </summary>
        public static readonly DependencyProperty HasRepeatProperty =
            DependencyProperty.Register("HasRepeat", typeof(bool), typeof(ucRepeatButton),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// 是否双击事件
        /// </summary>
        public bool IsDoubleClick
        {
            get { return (bool)GetValue(IsDoubleClickProperty); }
            set { SetValue(IsDoubleClickProperty, value); }
        }
        /// <summary>
        /// When true, only the second press of a double click (ClickCount 2) toggles the button;
        /// the first press is ignored.
        /// </summary>
        public static readonly DependencyProperty IsDoubleClickProperty =
            DependencyProperty.Register("IsDoubleClick", typeof(bool), typeof(ucRepeatButton),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// 是否修改TextBox内容
        /// </summary>
        public bool IsModifyText
        {
            get { return (bool)GetValue(IsModifyTextProperty); }
            set { SetValue(IsModifyTextProperty, value); }
        }
        /// <summary>
        /// When true, clicking focuses the text for editing instead of toggling, and the shared
        /// context menu is attached to the text element.
        /// </summary>
        public static readonly DependencyProperty IsModifyTextProperty =
            DependencyProperty.Register("IsModifyText", typeof(bool), typeof(ucRepeatButton),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender, OnIsModifyTextChanged));
        /// <summary>
        /// One menu shared by every instance; whichever button last switched IsModifyText off (or
        /// was last constructed) decides what is stored here.
        /// </summary>
        static System.Windows.Controls.ContextMenu contextMenu;
        /// <summary>
        /// Attaches or detaches the shared static menu; because the menu is static, turning the
        /// flag off on one button stores that button's current menu for all others.
        /// </summary>
        private static void OnIsModifyTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ucRepeatButton obj = (ucRepeatButton)d;
            bool newV = (bool)e.NewValue;
            if (newV)
            {
                obj.textBlock.ContextMenu = null;
                obj.textBlock.ContextMenu = contextMenu;
            }
            else
            {
                // Saves the menu before clearing it so that a later switch back to true can put it
                // back.
                contextMenu = obj.textBlock.ContextMenu;
                obj.textBlock.ContextMenu = null;
            }
        }

        #region 代码绑定
        /// <summary>
        /// 释放的时候执行的代码
        /// </summary>
        public string CodeClose
        {
            get { return (string)GetValue(CodeCloseProperty); }
            set { SetValue(CodeCloseProperty, value); }
        }
        /// <summary>
        /// These four code strings only store a value here; none of the handlers in this class
        /// reads them.
        /// </summary>
        public static readonly DependencyProperty CodeCloseProperty =
            DependencyProperty.Register("CodeClose", typeof(string), typeof(ucRepeatButton),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// 按下的时候执行的代码
        /// </summary>
        public string CodeOpen
        {
            get { return (string)GetValue(CodeOpenProperty); }
            set { SetValue(CodeOpenProperty, value); }
        }
        public static readonly DependencyProperty CodeOpenProperty =
            DependencyProperty.Register("CodeOpen", typeof(string), typeof(ucRepeatButton),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// 左键按下执行的代码
        /// </summary>
        public string CodeMouseDown
        {
            get { return (string)GetValue(CodeMouseDownProperty); }
            set { SetValue(CodeMouseDownProperty, value); }
        }
        public static readonly DependencyProperty CodeMouseDownProperty =
            DependencyProperty.Register("CodeMouseDown", typeof(string), typeof(ucRepeatButton),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// 左键释放执行的代码
        /// </summary>
        public string CodeMouseUp
        {
            get { return (string)GetValue(CodeMouseUpProperty); }
            set { SetValue(CodeMouseUpProperty, value); }
        }
        public static readonly DependencyProperty CodeMouseUpProperty =
            DependencyProperty.Register("CodeMouseUp", typeof(string), typeof(ucRepeatButton),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
        #endregion
        #region text属性
        /// <summary>
        /// 按键上显示的文本
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        /// <summary>
        /// Its callback writes straight to the displayed text, so changing Text while Switch is "y"
        /// replaces any TextSelected currently shown.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(ucRepeatButton),
            new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.AffectsRender, OnTextChanged));

        /// <summary>
        /// 按键选中上显示的文本
        /// </summary>
        public string TextSelected
        {
            get { return (string)GetValue(TextSelectedProperty); }
            set { SetValue(TextSelectedProperty, value); }
        }
        /// <summary>
        /// Null by default, in which case the "y" state keeps whatever text is already displayed.
        /// </summary>
        public static readonly DependencyProperty TextSelectedProperty =
            DependencyProperty.Register("TextSelected", typeof(string), typeof(ucRepeatButton), new PropertyMetadata(null));

        /// <summary>
        /// 按键选中上文本的前景
        /// </summary>
        public Brush ForegroundSelected
        {
            get { return (Brush)GetValue(ForegroundSelectedProperty); }
            set { SetValue(ForegroundSelectedProperty, value); }
        }
        public static readonly DependencyProperty ForegroundSelectedProperty =
            DependencyProperty.Register("ForegroundSelected", typeof(Brush), typeof(ucRepeatButton), new PropertyMetadata(null));

        /// <summary>
        /// 按键上显示文本的宽度
        /// </summary>
        public double TextWidth
        {
            get { return (double)GetValue(TextWidthProperty); }
            set { SetValue(TextWidthProperty, value); }
        }
        /// <summary>
        /// The callback sizes the whole control, not the text element: setting 80 makes the
        /// control's Width 80. TextHeight below does the same for Height.
        /// </summary>
        public static readonly DependencyProperty TextWidthProperty =
            DependencyProperty.Register("TextWidth", typeof(double), typeof(ucRepeatButton),
            new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.AffectsRender, OnTextWidthChanged));

        /// <summary>
        ///  按键上显示文本的高度
        /// </summary>
        public double TextHeight
        {
            get { return (double)GetValue(TextHeightProperty); }
            set { SetValue(TextHeightProperty, value); }
        }
        public static readonly DependencyProperty TextHeightProperty =
            DependencyProperty.Register("TextHeight", typeof(double), typeof(ucRepeatButton),
            new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.AffectsRender, OnTextHeightChanged));

        /// <summary>
        /// 按键上文本的水平位置
        /// </summary>
        public HorizontalAlignment TextHorizontalAlignment
        {
            get { return (HorizontalAlignment)GetValue(TextHorizontalAlignmentProperty); }
            set { SetValue(TextHorizontalAlignmentProperty, value); }
        }
        public static readonly DependencyProperty TextHorizontalAlignmentProperty =
            DependencyProperty.Register("TextHorizontalAlignment", typeof(HorizontalAlignment), typeof(ucRepeatButton),
            new FrameworkPropertyMetadata(HorizontalAlignment.Center, FrameworkPropertyMetadataOptions.AffectsRender, OnTextHorizontalAlignmentChanged));

        /// <summary>
        ///  按键上文本的垂直位置
        /// </summary>
        public VerticalAlignment TextVerticalAlignment
        {
            get { return (VerticalAlignment)GetValue(TextVerticalAlignmentProperty); }
            set { SetValue(TextVerticalAlignmentProperty, value); }
        }
        public static readonly DependencyProperty TextVerticalAlignmentProperty =
            DependencyProperty.Register("TextVerticalAlignment", typeof(VerticalAlignment), typeof(ucRepeatButton),
            new FrameworkPropertyMetadata(VerticalAlignment.Center, FrameworkPropertyMetadataOptions.AffectsRender, OnTextVerticalAlignmentChanged));

        /// <summary>
        /// 按键上文本的边距
        /// </summary>
        public Thickness MarginText
        {
            get { return (Thickness)GetValue(MarginTextProperty); }
            set { SetValue(MarginTextProperty, value); }
        }
        public static readonly DependencyProperty MarginTextProperty =
            DependencyProperty.Register("MarginText", typeof(Thickness), typeof(ucRepeatButton),
            new FrameworkPropertyMetadata(new Thickness(0d), FrameworkPropertyMetadataOptions.AffectsRender, OnMarginTextChanged));

        /// <summary>
        /// Pushes the margin onto the text element; any failure while casting or assigning is
        /// swallowed, leaving the previous margin in place.
        /// </summary>
        private static void OnMarginTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ucRepeatButton obj = (ucRepeatButton)d;
            try
            {
                Thickness newV = (Thickness)e.NewValue;
                obj.textBlock.Margin = newV;
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region Image 属性

        /// <summary>
        ///  按键上显示的图像
        /// </summary>
        public Brush ImageSource
        {
            get { return (Brush)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }
        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.Register("ImageSource", typeof(Brush), typeof(ucRepeatButton),
            new FrameworkPropertyMetadata(Brushes.Transparent, FrameworkPropertyMetadataOptions.AffectsRender, OnImageSourceChanged));
        /// <summary>
        /// Fills the image shape with the brush; the default Transparent draws nothing visible.
        /// </summary>
        private static void OnImageSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ucRepeatButton obj = (ucRepeatButton)d;
            Brush newV = (Brush)e.NewValue;
            Brush oldV = (Brush)e.OldValue;
            if (newV == oldV)
            {
                return;
            }
            else
                obj.image.Fill = newV;
        }

        /// <summary>
        /// 按键上显示的图像离矩形边界的距离
        /// </summary>
        public Thickness MarginImage
        {
            get { return (Thickness)GetValue(MarginImageProperty); }
            set { SetValue(MarginImageProperty, value); }
        }
        public static readonly DependencyProperty MarginImageProperty =
            DependencyProperty.Register("MarginImage", typeof(Thickness), typeof(ucRepeatButton),
            new FrameworkPropertyMetadata(new Thickness(0d), FrameworkPropertyMetadataOptions.AffectsRender, OnMarginImageChanged));

        /// <summary>
        /// MarginImage, ImageWidth and ImageHeight all follow the same pattern: copy the new value
        /// onto the image part and swallow any exception.
        /// </summary>
        private static void OnMarginImageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ucRepeatButton obj = (ucRepeatButton)d;
            try
            {
                Thickness newV = (Thickness)e.NewValue;
                obj.image.Margin = newV;
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// 按键上显示的图像宽度
        /// </summary>
        public double ImageWidth
        {
            get { return (double)GetValue(ImageWidthProperty); }
            set { SetValue(ImageWidthProperty, value); }
        }
        public static readonly DependencyProperty ImageWidthProperty =
            DependencyProperty.Register("ImageWidth", typeof(double), typeof(ucRepeatButton),
            new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.AffectsRender, OnImageWidthChanged));
        private static void OnImageWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ucRepeatButton obj = (ucRepeatButton)d;
            try
            {
                double newV = (double)e.NewValue;
                obj.image.Width = newV;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        ///  按键上显示的图像高度
        /// </summary>
        public double ImageHeight
        {
            get { return (double)GetValue(ImageHeightProperty); }
            set { SetValue(ImageHeightProperty, value); }
        }
        public static readonly DependencyProperty ImageHeightProperty =
            DependencyProperty.Register("ImageHeight", typeof(double), typeof(ucRepeatButton),
            new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.AffectsRender, OnImageHeightChanged));
        private static void OnImageHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ucRepeatButton obj = (ucRepeatButton)d;
            try
            {
                double newV = (double)e.NewValue;
                obj.image.Height = newV;
            }
            catch (Exception)
            {
            }
        }
        #endregion
        #region 分组处理

        /// <summary>
        /// Moves the button from its old group list into the new one, creating the list the first
        /// time a name is used; empty and null names are never stored as keys.
        /// </summary>
        private static void OnGroupNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ucRepeatButton obj = (ucRepeatButton)d;
            string newV = (string)e.NewValue;
            string oldV = (string)e.OldValue;
            if (newV == oldV)
            {
                return;
            }
            // Removing from the old list happens first, so a rename from "A" to "B" leaves the
            // button in "B" only; an emptied list stays in the dictionary.
            if (!string.IsNullOrEmpty(oldV))
            {
                if (DicGroupNameToList.ContainsKey(oldV))
                {
                    if (DicGroupNameToList[oldV].Contains(obj))
                    {
                        DicGroupNameToList[oldV].Remove(obj);
                    }
                }
            }
            // The Contains check keeps the button from being listed twice under the same name.
            if (!string.IsNullOrEmpty(newV))
            {
                if (DicGroupNameToList.ContainsKey(newV))
                {
                    if (!DicGroupNameToList[newV].Contains(obj))
                    {
                        DicGroupNameToList[newV].Add(obj);
                    }
                }
                else
                {
                    List<ucRepeatButton> list = new List<ucRepeatButton>();
                    list.Add(obj);
                    DicGroupNameToList.Add(newV, list);
                }
            }
        }
        #endregion

        #endregion
        #region 事件路由
        /// <summary>
        /// 当按键状态变为开的时候驱动事件
        /// </summary>
        public event RoutedEventHandler IsOpened
        {
            // IsOpened wraps SelectedChangedEvent, which mouseDown raises right after setting
            // Switch to "y".
            add { AddHandler(SelectedChangedEvent, value); }
            remove { RemoveHandler(SelectedChangedEvent, value); }
        }

        /// <summary>
        /// 当按键状态变为关的时候驱动事件
        /// </summary>
        public event RoutedEventHandler IsClosed
        {
            add { AddHandler(UnSelectedChangedEvent, value); }
            remove { RemoveHandler(UnSelectedChangedEvent, value); }
        }

        /// <summary>
        /// Runs on every Switch change and redraws the visual state; this runs for group members
        /// switched off in mouseDown too, so they lose their highlight.
        /// </summary>
        private static void OnRectangleColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ucRepeatButton obj = (ucRepeatButton)d;
            string newV = (string)e.NewValue;
            string oldV = (string)e.OldValue;
            if (newV == oldV)
            {
                return;
            }
            else
            {
                // TextSelected and ForegroundSelected are optional: when null, the text or colour
                // already shown stays as it is.
                if (newV == "y")
                {
                    obj.grid.Background = (Brush)obj.GetValue(SelectedBrushProperty);
                    string text = obj.GetValue(TextSelectedProperty) as string;
                    if (text != null)
                    {
                        obj.textBlock.Text = text;
                    }
                    Brush brush = obj.GetValue(ForegroundSelectedProperty) as Brush;
                    if (brush != null)
                    {
                        obj.textBlock.Foreground = brush;
                    }
                }
                else
                {
                    // Restores the unselected brush, the Text property and the control's own
                    // Foreground, undoing anything the "y" branch applied.
                    obj.grid.Background = (Brush)obj.GetValue(UnSelectedBrushProperty);
                    obj.textBlock.Text = (string)obj.GetValue(TextProperty);
                    obj.textBlock.Foreground = (Brush)obj.GetValue(Control.ForegroundProperty);
                }
            }
        }
        /// <summary>
        /// Writes the new text whatever the Switch state; the equality check only skips identical
        /// values.
        /// </summary>
        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ucRepeatButton obj = (ucRepeatButton)d;
            string newV = (string)e.NewValue;
            string oldV = (string)e.OldValue;
            if (newV == oldV)
            {
                return;
            }
            else
                obj.textBlock.Text = newV;
        }
        /// <summary>
        /// Both text-size callbacks resize the control itself rather than the text element.
        /// </summary>
        private static void OnTextWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ucRepeatButton obj = (ucRepeatButton)d;
            double newV = (double)e.NewValue;
            double oldV = (double)e.OldValue;
            if (newV == oldV)
            {
                return;
            }
            else
                obj.Width = newV;
        }
        private static void OnTextHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ucRepeatButton obj = (ucRepeatButton)d;
            double newV = (double)e.NewValue;
            double oldV = (double)e.OldValue;
            if (newV == oldV)
            {
                return;
            }
            else
                obj.Height = newV;
        }
        /// <summary>
        /// The two alignment callbacks position only the text element inside the grid.
        /// </summary>
        private static void OnTextHorizontalAlignmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ucRepeatButton obj = (ucRepeatButton)d;
            HorizontalAlignment newV = (HorizontalAlignment)e.NewValue;
            HorizontalAlignment oldV = (HorizontalAlignment)e.OldValue;
            if (newV == oldV)
            {
                return;
            }
            else
                obj.textBlock.HorizontalAlignment = newV;
        }
        private static void OnTextVerticalAlignmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ucRepeatButton obj = (ucRepeatButton)d;
            VerticalAlignment newV = (VerticalAlignment)e.NewValue;
            VerticalAlignment oldV = (VerticalAlignment)e.OldValue;
            if (newV == oldV)
            {
                return;
            }
            else
                obj.textBlock.VerticalAlignment = newV;
        }
        private static object CoerceRectangleColorChanging(DependencyObject d, object value)
        {
            return value;
        }
        public Brush SelectedBrush
        {
            get { return (Brush)GetValue(SelectedBrushProperty); }
            set { SetValue(SelectedBrushProperty, value); }
        }
        /// <summary>
        /// Default red; OnSelectedChanged repaints at once only if the button is currently on.
        /// </summary>
        public static readonly DependencyProperty SelectedBrushProperty =
            DependencyProperty.Register("SelectedBrush", typeof(Brush), typeof(ucRepeatButton),
            new FrameworkPropertyMetadata(Brushes.Red, FrameworkPropertyMetadataOptions.AffectsRender, OnSelectedChanged));
        public Brush UnSelectedBrush
        {
            get { return (Brush)GetValue(UnSelectedBrushProperty); }
            set { SetValue(UnSelectedBrushProperty, value); }
        }
        public static readonly DependencyProperty UnSelectedBrushProperty =
            DependencyProperty.Register("UnSelectedBrush", typeof(Brush), typeof(ucRepeatButton),
            new FrameworkPropertyMetadata(Brushes.Transparent, FrameworkPropertyMetadataOptions.AffectsRender, OnUnSelectedChanged));
        /// <summary>
        /// Both events bubble, so a container can handle IsOpened and IsClosed for all buttons
        /// beneath it with a single handler.
        /// </summary>
        public static readonly RoutedEvent SelectedChangedEvent = EventManager.RegisterRoutedEvent("IsOpenedChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ucRepeatButton));

        public static readonly RoutedEvent UnSelectedChangedEvent = EventManager.RegisterRoutedEvent("IsClosedChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ucRepeatButton));
        /// <summary>
        /// A null brush is ignored, and while Switch is not "y" the new brush is only stored and
        /// appears the next time the button turns on.
        /// </summary>
        private static void OnSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Brush newValue = (Brush)e.NewValue;
            ucRepeatButton obj = (ucRepeatButton)d;
            if (newValue != null)
            {
                if (obj.Switch == "y")
                {
                    obj.grid.Background = newValue;
                }
            }
        }
        /// <summary>
        /// Mirror of OnSelectedChanged: repaints only while Switch is exactly "n", so a Switch
        /// value that is neither "y" nor "n" gets no repaint from either brush callback.
        /// </summary>
        private static void OnUnSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Brush newValue = (Brush)e.NewValue;
            ucRepeatButton obj = (ucRepeatButton)d;
            if (newValue != null)
            {
                if (obj.Switch == "n")
                {
                    obj.grid.Background = newValue;
                }
            }
        }

        /// <summary>
        /// This validation callback has no instance, so it passes every string and null; a tag that
        /// another button already holds is turned to null by CoerceIdTag.
        /// </summary>
        public static bool IsValidIdTag(object value)
        {
            string tag = value as string;
            return tag != null || value == null;
        }
        /// <summary>
        /// remove tag
        /// add tag
        /// dic
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnIdTagPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The old tag is removed by key without checking the owner; the new tag is added only
            // if no other button already holds it.
            ucRepeatButton obj = (ucRepeatButton)d;
            string newV = e.NewValue as string;
            string oldV = e.OldValue as string;
            if (newV == oldV)
            {
                return;
            }
            if (!string.IsNullOrEmpty(oldV))
            {
                if (_dicIdTagToRepeatButton.ContainsKey(oldV))
                {
                    _dicIdTagToRepeatButton.Remove(oldV);
                }
            }
            if (!String.IsNullOrEmpty(newV))
            {
                if (!_dicIdTagToRepeatButton.ContainsKey(newV))
                {
                    _dicIdTagToRepeatButton.Add(newV, obj);
                }
            }
        }

        /// <summary>
        /// Returning null instead of the requested tag makes the duplicate setter end up with no
        /// tag, while re-setting a tag the same button already owns passes through unchanged.
        /// </summary>
        private static object CoerceIdTag(DependencyObject d, object value)
        {
            ucRepeatButton obj = (ucRepeatButton)d;
            string tag = value as string;
            if (!string.IsNullOrEmpty(tag))
            {
                if (DicIdTagToRepeatButton.ContainsKey(tag))
                {
                    if (DicIdTagToRepeatButton[tag] != obj)
                    {
                        tag = null;
                    }
                }
            }
            return tag;
        }

        /// <summary>
        /// Unlike OnGroupNameChanged there is no Contains check, but a change callback never
        /// repeats the same value, so a button is added to each list once per move.
        /// </summary>
        private static void OnGroupIdTagPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ucRepeatButton obj = (ucRepeatButton)d;
            string newValue = e.NewValue as string;
            string oldValue = e.OldValue as string;

            if (newValue == oldValue)
            {
                return;
            }

            if (!string.IsNullOrEmpty(oldValue))
            {
                if (DicGroupIdTagToListRepeatButton.ContainsKey(oldValue))
                {
                    // Removing a button not in the list does nothing, and an emptied list is kept
                    // under its key.
                    DicGroupIdTagToListRepeatButton[oldValue].Remove(obj);
                }
            }
            if (!string.IsNullOrEmpty(newValue))
            {
                if (DicGroupIdTagToListRepeatButton.ContainsKey(newValue))
                {
                    DicGroupIdTagToListRepeatButton[newValue].Add(obj);
                }
                else
                {
                    DicGroupIdTagToListRepeatButton.Add(newValue, new List<ucRepeatButton>() { obj });
                }
            }
        }

        #endregion
        #region 按键按下处理

        /// <summary>
        /// Set on every toggle in mouseDown and cleared only in grid_MouseLeave, where it decides
        /// whether leaving with the button held counts as a release.
        /// </summary>
        private bool isClicked = false;
        /// <summary>
        /// Image Rectangle 按下事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // In edit mode a click never toggles; it only focuses the text so it can be typed
            // into.
            if (!IsModifyText)
            {
                if (!IsDoubleClick)
                {
                    mouseDown();
                }
                else
                {
                    // ClickCount counts presses within the system double-click time, so 1 is the
                    // first press and 2 the second; only the second toggles.
                    if (e.ClickCount == 2)
                    {
                        mouseDown();
                    }
                }
            }
            else
            {
                textBlock.Focusable = true;
                textBlock.Focus();
                // Places the caret after the last character so typing appends to the existing
                // text.
                textBlock.SelectionStart = textBlock.Text.Length;
            }
        }

        /// <summary>
        /// Group members are switched off first, so at most one member of a group is on after the
        /// click. Group members are only switched off, with no IsClosed event raised for them.
        /// </summary>
        private void mouseDown()
        {
            isClicked = true;
            if (!string.IsNullOrEmpty(GroupName))
            {
                if (DicGroupNameToList.ContainsKey(GroupName))
                {
                    foreach (ucRepeatButton item in DicGroupNameToList[GroupName])
                    {
                        if (item != this && item != null)
                        {
                            // Setting Switch on another member runs its OnRectangleColorChanged,
                            // which repaints that button as unselected.
                            item.Switch = "n";
                        }
                    }
                }
            }

            if (Switch == "n")
            {
                this.Switch = "y";
                // IsOpened is raised while Switch is already "y", so handlers see the button as on
                // and may clear IsContinul to make this press one-shot.
                RoutedEventArgs newEvent = new RoutedEventArgs(ucRepeatButton.SelectedChangedEvent);
                this.RaiseEvent(newEvent);

                // When IsContinul is false (for example cleared by an IsOpened handler) the button
                // falls straight back to "n" and the flag is reset to true, so only this one click
                // is affected.
                if (!this.IsContinul)
                {
                    this.Switch = "n";
                    this.IsContinul = true;
                }
            }
            else if (Switch == "y")
            {
                if (HasRepeat)
                {
                    // IsClosed is raised before Switch changes, so handlers still see "y" and can
                    // clear IsContinul to keep the button on.
                    RoutedEventArgs newEvent = new RoutedEventArgs(ucRepeatButton.UnSelectedChangedEvent);
                    this.RaiseEvent(newEvent);

                    if (this.IsContinul)
                    {
                        this.Switch = "n";
                    }
                    else
                    {
                        // With IsContinul false the button stays on after IsClosed; the flag is
                        // then reset so the next repeat click turns it off.
                        this.Switch = "y";
                        this.IsContinul = true;
                    }
                }
            }
        }


        private void myInstance_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        public int index = 0;
        /// <summary>
        /// One-click override read by mouseDown: false makes the next toggle not stick, and
        /// mouseDown sets it back to true each time it uses it.
        /// </summary>
        public bool IsContinul = true;

        /// <summary>
        /// Image Rectangle 放开事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Only releases turn the button off; presses without IsResume leave Switch as
            // mouseDown set it.
            if (this.IsResume)
            {
                this.Switch = "n";
            }
        }
        #endregion

        #region 设置边界色

        private void grid_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Treats dragging off the control with the left button still down as a release, so an
        /// IsResume button does not stay on when the pointer leaves.
        /// </summary>
        private void grid_MouseLeave(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (isClicked)
                {
                    isClicked = false;
                    // The release handler uses neither argument, so passing nulls is fine.
                    grid_MouseLeftButtonUp(null, null);
                }
            }
        }

        /// <summary>
        /// 设置按键当前状态
        /// </summary>
        public bool SetCurrentState(int delay = 0)
        {
            return true;
        }
        #endregion

        /// <summary>
        /// Enter ends editing by moving keyboard focus to XuNi, away from the text element.
        /// </summary>
        private void TextBlock_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                XuNi.Focus();
            }
        }

        private void TextBlock_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Static and reassigned in each constructor, so it holds the myInstance of the most
        /// recently built button, not this one.
        /// </summary>
        private static ucRepeatButton Instance = null;
    }
}
