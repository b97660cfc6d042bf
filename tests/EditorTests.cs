/*
 * Drives the running editor as a user would and checks what the page shows. Each test clicks menu
 * items or the page's buttons through the shared Editor, then reads the canvas back with
 * JavaScript through Eval, or polls it with WaitFor where the page loads something asynchronously.
 * Every test in the "Editor" collection gets the same Editor, so one window and one page serve the
 * whole class, and the tests run one after another. Dialogs are answered from the test thread with
 * OnWindow and ChooseFile while the menu click that opened them is still running on the window's
 * thread.
 */
using FontProject.Helpers;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace FontProject.Tests
{
    [Collection("Editor")]
    public class EditorTests
    {
        /// <summary>
        /// The same instance for every test, so page state other than the canvas objects can carry
        /// over from one test to the next: undo history, the chosen font, the open path and the
        /// changed flag.
        /// </summary>
        readonly Editor editor;

        public EditorTests(Editor editor)
        {
            this.editor = editor;
            // xUnit makes a new EditorTests for each test, so this empties the canvas before every
            // test. Counts such as getCanvasObjects() == 1 therefore mean objects added by the
            // current test only.
            editor.Eval("clearAllCanvasObjects()");
        }

        /// <summary>
        /// Joins the text of each canvas object in canvas order, back first, with commas: three
        /// texts a, b, c stacked in that order give "a,b,c". Objects without text give empty
        /// entries.
        /// </summary>
        string Texts()
        {
            return (string)editor.Eval("canvas.getObjects().map(function (o) { return o.text; }).join()");
        }

        [Fact]
        public void StartWritesTheUserRecordAndListsTheBundledFont()
        {
            // StartUser was read right after the program started, so this checks the record the
            // start wrote: not activated and bound to this machine's key.
            Assert.False(editor.StartUser.IsActivated);
            Assert.Equal(Utility.MACHINE_KEY, editor.StartUser.MachineKey);
            Assert.True(File.Exists(Path.Combine(editor.StartFontFolder, "DejaVuSans.jd")));
            // Editor's constructor waited until the font list had one option, so the bundled font
            // is already listed and selected here.
            Assert.Equal("DejaVu Sans", editor.Eval("$('#fontList').val()"));

            editor.Click("Text/Add Text");

            // The expected count is a long, as in every count check in these tests, because
            // Assert.Equal on objects compares boxed values, and a boxed int 1 never equals a
            // boxed long 1.
            Assert.Equal(1L, editor.Eval("getCanvasObjects()"));
        }

        [Fact]
        public void TextStyleMenusStyleTheSelectedText()
        {
            editor.Click("Text/Add Text");
            // Bold is clicked twice, so the weight ends back at normal. The size is raised once
            // and lowered twice, a net one step down, which gives 38.
            foreach (var item in new[] { "Bold", "Italic", "Underline", "Line-through", "Overline", "Bold", "Increase Font Size", "Decrease Font Size", "Decrease Font Size", "Increase Text Width" })
                editor.Click("Text/" + item);

            // The last value is scaleX as a whole percent, so 110 stands for a scale of 1.1.
            Assert.Equal("normal,italic,true,true,true,38,110", editor.Eval("var t = canvas.getActiveObject(); [t.fontWeight, t.fontStyle, t.underline, t.linethrough, t.overline, t.fontSize, Math.round(t.scaleX * 100)].join()"));
        }

        [Fact]
        public void LetterMenusStyleOneLetter()
        {
            editor.Click("Text/Add Text");
            // Three Next and one Previous leave a net two moves. The expected selection 1..2 is
            // the second letter, so Bold styles that letter alone while the object's own
            // fontWeight stays normal.
            foreach (var item in new[] { "Next Letter", "Next Letter", "Next Letter", "Previous Letter", "Bold" })
                editor.Click("Text/" + item);

            Assert.Equal("1,2,normal,bold", editor.Eval("var t = canvas.getActiveObject(); [t.selectionStart, t.selectionEnd, t.fontWeight, t.getSelectionStyles()[0].fontWeight].join()"));
        }

        [Fact]
        public void ClipboardMenusCopyCutPasteAndDelete()
        {
            editor.Click("Text/Add Text");
            editor.Click("Edit/Copy");
            editor.Click("Edit/Paste");
            editor.Click("Arrange/Move Left");
            // Paste adds a copy and leaves it active, so Move Left moves the copy. It ends at 400,
            // the same left as the original.
            Assert.Equal("400,400", editor.Eval("canvas.getObjects().map(function (o) { return o.left; }).join()"));

            // Cut takes the active copy off the canvas. Each later Paste then lands 10 further
            // right than the one before, which gives 410 and then 420 beside the original at 400.
            editor.Click("Edit/Cut");
            editor.Click("Edit/Paste");
            editor.Click("Edit/Paste");
            Assert.Equal("400,410,420", editor.Eval("canvas.getObjects().map(function (o) { return o.left; }).join()"));

            editor.Click("Edit/Select All");
            editor.Click("Edit/Delete");
            Assert.Equal(0L, editor.Eval("getCanvasObjects()"));
        }

        [Fact]
        public void UndoAndRedoStepThroughTheChanges()
        {
            editor.Click("Text/Add Text");
            editor.Click("Text/Add Text");
            // Three undos for two additions: the extra undo leaves the count at 0 and does not
            // fail.
            editor.Click("Edit/Undo");
            editor.Click("Edit/Undo");
            editor.Click("Edit/Undo");
            Assert.Equal(0L, editor.Eval("getCanvasObjects()"));

            editor.Click("Edit/Redo");
            Assert.Equal(1L, editor.Eval("getCanvasObjects()"));
            // The redone change marks the design as changed. File/New asks before clearing a
            // changed design, as the New test below shows.
            Assert.Equal(true, editor.Eval("getIsUpdated()"));
        }

        [Fact]
        public void GroupLockUnlockAndUngroup()
        {
            editor.Click("Text/Add Text");
            editor.Click("Text/Add Text");
            editor.Click("Edit/Select All");
            editor.Click("Arrange/Group");
            editor.Click("Arrange/Lock");
            // o.length === 1 && o[0].type gives "group" only when the two texts became one object;
            // any other count gives "false".
            Assert.Equal("group,true,true", editor.Eval("var o = canvas.getObjects(); [o.length === 1 && o[0].type, o[0].lockMovementX, o[0].lockRotation].join()"));

            editor.Click("Arrange/Unlock");
            // After Unlock the group is still the active object, so its scaling lock can be read
            // straight from it.
            Assert.Equal(false, editor.Eval("canvas.getActiveObject().lockScalingX"));
            editor.Click("Arrange/Ungroup");
            // Ungroup gives back the two texts as separate objects.
            Assert.Equal(2L, editor.Eval("getCanvasObjects()"));
        }

        [Fact]
        public void ArrangeMenusChangeTheStackingOrder()
        {
            foreach (var name in new[] { "a", "b", "c" })
            {
                editor.Click("Text/Add Text");
                editor.Eval("canvas.getActiveObject().text = '" + name + "'");
            }
            // Makes "a", the backmost object, active for the steps below. The trailing 0 makes the
            // script's value a plain number.
            editor.Eval("canvas.setActiveObject(canvas.item(0)); 0");

            // "a" stays active through all four steps, and each step moves only it: to the front,
            // one down, to the back, one up.
            editor.Click("Arrange/Bring to Front");
            Assert.Equal("b,c,a", Texts());
            editor.Click("Arrange/Send Backward");
            Assert.Equal("b,a,c", Texts());
            editor.Click("Arrange/Send to Back");
            Assert.Equal("a,b,c", Texts());
            editor.Click("Arrange/Bring Forward");
            Assert.Equal("b,a,c", Texts());
        }

        [Fact]
        public void PanelsPutShapesItemsBackgroundsAndFontsOnTheCanvas()
        {
            foreach (var panel in new[] { "basicShapes", "advanceShapes", "generalItems", "dividerItems", "backgrounds" })
                editor.Eval("$('#" + panel + " img').first().click()");
            // Only four objects are expected, because the background panel sets
            // canvas.backgroundImage and adds no object. WaitFor is needed because the pictures
            // load asynchronously.
            editor.WaitFor("getCanvasObjects()", 4L);
            editor.WaitFor("!!canvas.backgroundImage && /Web\\/Background\\/Small\\/_1.png$/.test(canvas.backgroundImage.getSrc())", true);

            editor.Click("Text/Add Text");
            // .change() fires the list's change handler, and that handler gives the active text
            // the chosen family.
            editor.Eval("$('#fontList').val('DejaVu Sans').change()");
            Assert.Equal("DejaVu Sans", editor.Eval("canvas.getActiveObject().fontFamily"));
            // document.fonts.check turns true only once the font face is loaded and usable in the
            // page, so WaitFor is needed here.
            editor.WaitFor("document.fonts.check('20px \"DejaVu Sans\"')", true);
        }

        [Fact]
        public void ImportButtonsAddTheChosenImageAndSvg()
        {
            // The page's Web folder next to the program supplies a picture and an SVG that are
            // sure to exist.
            var web = Path.Combine(Application.StartupPath, "Web");
            editor.Eval("$('#btnImportImage').click()");
            // The import button opens a file dialog titled as given, and ChooseFile types the path
            // and accepts it.
            editor.ChooseFile("Open Image File", Path.Combine(web, "Background", "Small", "_1.png"));
            editor.WaitFor("getCanvasObjects()", 1L);
            editor.Eval("$('#btnImportSvg').click()");
            editor.ChooseFile("Open SVG File", Path.Combine(web, "Shapes", "Basic", "square.svg"));
            editor.WaitFor("getCanvasObjects()", 2L);
        }

        [Fact]
        public void NewClearsAnUnchangedDesignAndAsksForAChangedOne()
        {
            // A design loaded with _loadJSON counts as unchanged, so New clears it without asking.
            editor.Eval("_loadJSON('{\"objects\":[{\"type\":\"rect\",\"width\":10,\"height\":10}]}', '')");
            editor.Click("File/New");
            editor.WaitFor("getCanvasObjects()", 0L);

            // Adding text changes the design, so this New opens the "Save" question, and No
            // discards the design.
            editor.Click("Text/Add Text");
            editor.Click("File/New");
            Editor.OnWindow("Save", dialog => dialog.Controls.OfType<Button>().First(b => b.Text == "No").PerformClick());
            editor.WaitFor("getCanvasObjects()", 0L);
        }

        [Fact]
        public void SavedDesignOpensAgainWithTheSameObjects()
        {
            // The folder is new and empty, so nothing is overwritten and the file is surely
            // written by this test.
            var path = Path.Combine(Folders.New(), "design.if");
            editor.Click("Text/Add Text");
            editor.Eval("$('#basicShapes img').first().click()");
            editor.WaitFor("getCanvasObjects()", 2L);
            // The design's JSON is kept so it can be compared with the design opened from the
            // file.
            var design = editor.Eval("JSON.stringify(canvas.toDatalessJSON())");

            editor.Click("File/Save");
            editor.ChooseFile("Save LandaRa File", path);
            // A successful save records the path in the page's openPath.
            editor.WaitFor("openPath", path);
            // wait: false, because this New opens the Save question and the click ends only when
            // the question is answered.
            editor.Click("File/New", wait: false);
            Editor.OnWindow("Save", dialog => dialog.Controls.OfType<Button>().First(b => b.Text == "No").PerformClick());
            editor.WaitFor("getCanvasObjects()", 0L);
            editor.Click("File/Open...", wait: false);
            editor.ChooseFile("Open LandaRa File", path);

            editor.WaitFor("getCanvasObjects()", 2L);
            // Equal JSON means the saved file brings back the same objects with the same
            // properties.
            Assert.Equal(design, editor.Eval("JSON.stringify(canvas.toDatalessJSON())"));
            // A freshly opened design counts as unchanged.
            Assert.Equal(false, editor.Eval("getIsUpdated()"));

            // A path that can't be written is told, and the program goes on.
            editor.Eval("setOpenPathName('" + Path.Combine(Folders.Root, "gone", "design.if") + "')");
            editor.Click("File/Save");
            // The failure is shown in a box with an empty title, and closing it lets the save
            // handler end.
            Editor.OnWindow("", box => box.Close());
            // An empty Invoke returns only after the window's thread has finished the save
            // handler, so the check below sees its result.
            editor.Form.Invoke(new MethodInvoker(() => { }));
            Assert.Equal(false, editor.Eval("getIsUpdated()"));
        }

        [Fact]
        public void ExportWritesEachFormatWithFontsAndImagesInside()
        {
            var folder = Folders.New();
            // A background picture and a text make each export carry both an image and a font.
            editor.Eval("$('#backgrounds img').first().click()");
            editor.WaitFor("!!canvas.backgroundImage", true);
            editor.Click("Text/Add Text");
            foreach (var format in new[] { "Png", "Jpg", "Svg", "Pdf" })
            {
                // The menu item is the format in capitals, the dialog title uses the format as
                // written, for example "Save Png File", and so does the file name: design.Png.
                editor.Click("File/Export/" + format.ToUpper(), wait: false);
                editor.ChooseFile("Save " + format + " File", Path.Combine(folder, "design." + format));
            }

            // RawFormat checks how the file is really encoded, not just its extension.
            Assert.Equal(ImageFormat.Png, Image.FromFile(Path.Combine(folder, "design.Png")).RawFormat);
            Assert.Equal(ImageFormat.Jpeg, Image.FromFile(Path.Combine(folder, "design.Jpg")).RawFormat);
            var svg = File.ReadAllText(Path.Combine(folder, "design.Svg"));
            // The font must be embedded as a base64 data URL, and the background as a PNG data
            // URL, with no file: link left, so the SVG needs no other file.
            Assert.Contains("@font-face {font-family: \"DejaVu Sans\";src:url(\"data:font/opentype;base64,d09GR", svg);
            Assert.Contains("xlink:href=\"data:image/png;base64,", svg);
            Assert.DoesNotContain("file:", svg);
            // Every PDF file begins with the "%PDF" header.
            Assert.StartsWith("%PDF", File.ReadAllText(Path.Combine(folder, "design.Pdf")));
        }

        /// <summary>
        /// Counts the lines of lpstat's list of completed jobs. Output "a\nb\n" splits into three
        /// parts, one more than the lines, but only the change between two calls is used, so that
        /// offset cancels out.
        /// </summary>
        static int PrintedJobs()
        {
            var lpstat = Process.Start(new ProcessStartInfo("lpstat", "-W completed -o") { UseShellExecute = false, RedirectStandardOutput = true });
            return lpstat.StandardOutput.ReadToEnd().Split('\n').Length;
        }

        [Fact]
        public void PrintPreviewsThenPrintsOnTheDefaultPrinter()
        {
            var printed = PrintedJobs();
            editor.Click("Text/Add Text");

            editor.Click("File/Print...", wait: false);
            // The print preview opens with an empty title.
            Editor.OnWindow("", preview =>
            {
                var toolBar = preview.Controls.OfType<ToolBar>().First();
                // ToolBar offers no public way to click a button, so its protected OnButtonClick
                // is invoked by reflection with the first button, which the test takes as Print.
                typeof(ToolBar).GetMethod("OnButtonClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(toolBar, new object[] { new ToolBarButtonClickEventArgs(toolBar.Buttons[0]) });
            });

            // Polls for up to 30 seconds (300 times 100 ms) for a new completed job, then checks
            // that exactly one job was added.
            for (int i = 0; i < 300 && PrintedJobs() == printed; i++)
                Thread.Sleep(100);
            Assert.Equal(printed + 1, PrintedJobs());
        }
    }
}
