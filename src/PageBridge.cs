/*
 * The object that the editor page binds as window.bridge (CefSharp async binding). Its methods
 * run on a pool thread, which is why the helpers open their dialogs on threads of their own.
 */
using FontProject.Entity;
using FontProject.Helpers;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace FontProject
{
    public class PageBridge
    {
        private readonly Form form;

        public PageBridge(Form form)
        {
            this.form = form;
        }

        public List<FontEntity> GetFonts()
        {
            return frmIndiaFont.fontEntities;
        }

        public List<string> GetBasicShapes()
        {
            return ShapeHelper.GetBasicShapes();
        }

        public List<string> GetAdvanceShapes()
        {
            return ShapeHelper.GetAdvanceShapes();
        }

        public List<string> GetGeneralDecorativeItems()
        {
            return DecorativeItemHelper.GetGeneralDecorativeItems();
        }

        public List<string> GetDividerDecorativeItems()
        {
            return DecorativeItemHelper.GetDividerDecorativeItems();
        }

        public List<string> GetBackgroundItems()
        {
            return BackgroundHelper.GetBackgroundItems();
        }

        public string ImportImage()
        {
            return ImportHelper.ImportImage();
        }

        public string ImportSvg()
        {
            return ImportHelper.ImportSvg();
        }

        /// <summary>A JSON list of the fonts of the user's package, empty when not activated.</summary>
        public string GetPackageFontList()
        {
            return DownloadFontHelper.GetPackageFontList();
        }

        public void DownloadFontByID(Guid id)
        {
            DownloadFontHelper.DownloadFontByID(id);
            frmIndiaFont.fontEntities = FontHelper.GetFonts();
        }

        public void CloseApplication()
        {
            form.Invoke((Action)form.Close);
        }
    }
}
