/*
 * Drives PowerPoint over COM. PPTOpen starts an instance and runs a show that NextSlide and
 * PreviousSlide page through; PPTAuto runs a timed show and blocks until it ends; PPTClose tears
 * the instance down. objApp acts as the shared guard, so a new open is ignored until PPTClose, or
 * the end of PPTAuto, clears it.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace RemoteControlPlayer
{
    class OperatePPT
    {
        private Microsoft.Office.Interop.PowerPoint.Application objApp = null;
        private Microsoft.Office.Interop.PowerPoint.Presentation objPresSet = null;

        private Microsoft.Office.Interop.PowerPoint.SlideShowWindows objSSWs;
        private Microsoft.Office.Interop.PowerPoint.SlideShowTransition objSST;
        private Microsoft.Office.Interop.PowerPoint.SlideShowSettings objSSS;
        private Microsoft.Office.Interop.PowerPoint.SlideRange objSldRng;

        /// <summary>
        /// Pixels per slide point and the letterbox offsets in pixels, filled by SlideParams from
        /// the primary screen size.
        /// </summary>
        double pixperPoint=0, offsetx=0, offsety=0;

        bool bAssistantOn;


        public void PPTOpen(string filePath)//传入文件名，路径
        {

            // Returns silently while an instance is already held, so a second call does not start
            // another PowerPoint.
            if (objApp != null)
                return;
            try
            {
                Guid clsId = new Guid("91493441-5A91-11CF-8700-00AA0060263B");
                Type pptType = Marshal.GetTypeFromCLSID(clsId);
                objApp = (Microsoft.Office.Interop.PowerPoint.Application)Activator.CreateInstance(pptType);
                // The Open arguments are ReadOnly, Untitled and WithWindow, all false here, so the
                // file opens editable with no document window before the show is run.
                objPresSet = objApp.Presentations.Open(filePath, Microsoft.Office.Core.MsoTriState.msoFalse, Microsoft.Office.Core.MsoTriState.msoFalse, Microsoft.Office.Core.MsoTriState.msoFalse);
                // Keeps the Assistant's previous state in bAssistantOn before switching it off.
                bAssistantOn = objApp.Assistant.On;
                objApp.Assistant.On = false;
                objSSS = objPresSet.SlideShowSettings;
                objSSS.Run();

            }
            catch (Exception err)
            {
                // On any failure, quit the half-started instance and clear objApp, so a later
                // PPTOpen can try again, then pass the error on to the caller.
                if (objApp != null)
                    objApp.Quit();
                objApp = null;
                throw;
            }
        }
        public void PPTAuto(string filePath,int playTime)//传入路径
        {
            if (objApp != null)
                return;
            Guid clsId = new Guid("91493441-5A91-11CF-8700-00AA0060263B");
            Type pptType = Marshal.GetTypeFromCLSID(clsId);
            objApp = (Microsoft.Office.Interop.PowerPoint.Application)Activator.CreateInstance(pptType);
            try
            {
                // Opened read-only here, unlike PPTOpen; the timing changes below are made on this
                // open copy.
                objPresSet = objApp.Presentations.Open(filePath, Microsoft.Office.Core.MsoTriState.msoCTrue , Microsoft.Office.Core.MsoTriState.msoFalse, Microsoft.Office.Core.MsoTriState.msoFalse);
            }
            catch (Exception)
            {
                // 文件打不开时退出 PowerPoint 并清空 objApp，之后还能再打开
                objApp.Quit();
                objApp = null;
                throw;
            }
            int intSlidesCount = objPresSet.Slides.Count;

            // Builds the 1-based index of every slide, e.g. 3 slides give {1, 2, 3}, so the Range
            // and its transition settings cover the whole deck.
            int[] slideIndexes = new int[intSlidesCount];
            for (int i = 0; i < intSlidesCount; i++)
            {
                slideIndexes[i] = i + 1;
            }
            objSldRng = objPresSet.Slides.Range(slideIndexes);
            objSST = objSldRng.SlideShowTransition;
            objSST.AdvanceOnTime = Microsoft.Office.Core.MsoTriState.msoCTrue;
            // AdvanceTime is in seconds: a playTime of 5 moves each slide on after 5 s.
            objSST.AdvanceTime = playTime;

            //设置翻页效果
            objSST.EntryEffect = Microsoft.Office.Interop.PowerPoint.PpEntryEffect.ppEffectCircleOut;
            bAssistantOn = objApp.Assistant.On;
            objApp.Assistant.On = false;

            objSSS = objPresSet.SlideShowSettings;
            objSSS.StartingSlide = 1;
            objSSS.EndingSlide = intSlidesCount;
            objSSS.Run();
            // The loop below checks every playTime seconds (5 gives 5000 ms) until no show window
            // is left, so the calling thread stays blocked for the whole show before the
            // presentation is closed and objApp cleared.
            objSSWs = objApp.SlideShowWindows;
            while (objSSWs.Count >= 1) System.Threading.Thread.Sleep(playTime * 1000);
            objPresSet.Close();
            objApp.Quit();
            objApp = null;
        }
        public bool NextSlide()
        {
            // Returns true only when the Next call went through; any exception from the COM call
            // is swallowed and reported as false.
            bool rst = false;
            if (objApp != null)
            {
                try
                {
                    objPresSet.SlideShowWindow.View.Next();
                    rst = true;
                }
                catch (Exception err) { }
            }
            return rst;
        }
        

        public bool PreviousSlide()
        {
            bool rst = false;
            if (objApp != null)
            {
                try
                {
                    objPresSet.SlideShowWindow.View.Previous();
                    rst = true;
                }
                catch (Exception err) { }
            }
            return rst;
        }


        /// <summary>
        /// Fits the slide to the primary screen at its own aspect ratio. For example, a 960×540 pt
        /// slide on a 1280×1024 screen is wider (1.78 &gt; 1.25), so pixperPoint = 1280/960 ≈
        /// 1.333, offsetx = 0 and offsety = (1024 − 540×1.333)/2 = 152 px.
        /// </summary>
        private void SlideParams()
        {
            //幻灯片的宽度和高度
            double slideWidth = objPresSet.PageSetup.SlideWidth;
            double slideHeight = objPresSet.PageSetup.SlideHeight;
            //屏幕宽度和长度
            double SW = SystemParameters.PrimaryScreenWidth;
            double SH = SystemParameters.PrimaryScreenHeight;

            if (slideWidth / slideHeight > SW / SH)
            {
                //幻灯片比例更宽，则宽度是全屏，需要计算上下缺失的高度
                pixperPoint = SW / slideWidth;//Pix/Point当前分辨率下每个点的像素数          
                offsetx = 0;//幻灯片偏移量
                offsety = (SH - slideHeight * pixperPoint) / 2;//计算偏移量
            }
            else
            {
                //幻灯片比例更窄，则高度是全屏
                pixperPoint = SH / slideHeight;
                offsety = 0;
                offsetx = (SW - slideWidth * pixperPoint) / 2;//缺失的长度
            }
        }

        public void PPTClose()
        {
            
            // Errors from Close are ignored so that Quit and the reset of objApp still run.
            if (objPresSet != null)
            {
                try
                {
                    objPresSet.Close();
                }
                catch (Exception err) { }
            }
            if (objApp != null)
                objApp.Quit();//直接退出
            // Clearing objApp lets a later PPTOpen or PPTAuto start a new instance, and the forced
            // collection lets the released COM wrappers be reclaimed.
            objApp = null;
            GC.Collect();
        }
    }
}
