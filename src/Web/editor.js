/*
 * The editor: one fabric canvas, the global functions that the .NET helpers call, and the panels
 * that call the main window's bound object (window.bridge).
 */
var canvas = new fabric.Canvas('canvas', { preserveObjectStacking: true });
var lockProperties = ['lockMovementX', 'lockMovementY', 'lockScalingX', 'lockScalingY', 'lockRotation'];
var isUpdated = false, openPath = '', clipboard = null, undoStack = [], redoStack = [];

function state() {
  return JSON.stringify(canvas.toJSON(lockProperties));
}

function reset() {
  undoStack = [state()];
  redoStack = [];
  isUpdated = false;
}

// Every change marks the design changed and is a step of the history.
function changed() {
  canvas.requestRenderAll();
  undoStack.push(state());
  redoStack = [];
  isUpdated = true;
}

canvas.on('object:modified', changed);
canvas.on('text:changed', changed);

function active() {
  return canvas.getActiveObject();
}

function text() {
  var o = active();
  return o && o.type === 'i-text' ? o : null;
}

function add(o) {
  canvas.add(o).setActiveObject(o);
  changed();
}

// Draws again once the font has loaded, as the canvas draws a font that is still loading with another.
function useFont(family) {
  document.fonts.load('20px "' + family + '"').then(function () {
    canvas.getObjects().forEach(function (o) { o.initDimensions && o.initDimensions(); });
    canvas.requestRenderAll();
  });
}

function addIText() {
  var family = $('#fontList').val() || 'sans-serif';
  add(new fabric.IText('Text', { left: canvas.width / 2, top: canvas.height / 2, originX: 'center', originY: 'center', fontFamily: family, fontSize: 40 }));
  useFont(family);
}

// A style goes to the selected letters of the selected text, or else to the whole text.
function getStyle(name) {
  var t = text(), letter = t.selectionEnd > t.selectionStart ? t.getSelectionStyles()[0][name] : undefined;
  return letter !== undefined ? letter : t[name];
}

function setStyle(name, value) {
  var t = text(), style = {};
  if (!t) return;
  style[name] = value;
  if (t.selectionEnd > t.selectionStart) {
    t.setSelectionStyles(style);
    t.initDimensions();
  }
  else t.set(style);
  t.setCoords();
  changed();
}

function toggle(name, on, off) {
  if (text()) setStyle(name, getStyle(name) === on ? off : on);
}

function increaseFontSize() { if (text()) setStyle('fontSize', getStyle('fontSize') + 2); }
function decreaseFontSize() { if (text()) setStyle('fontSize', Math.max(2, getStyle('fontSize') - 2)); }
function toggleBold() { toggle('fontWeight', 'bold', 'normal'); }
function toggleItalic() { toggle('fontStyle', 'italic', 'normal'); }
function toggleUnderline() { toggle('underline', true, false); }
function toggleLinethrough() { toggle('linethrough', true, false); }
function toggleOverline() { toggle('overline', true, false); }
function scaleText(factor) {
  if (!text()) return;
  text().set('scaleX', text().scaleX * factor).setCoords();
  changed();
}

function increaseTextWidth() { scaleText(1.1); }
function descreaseTextWidth() { scaleText(1 / 1.1); }

// Moves a one-letter selection inside the selected text; the first step selects an end letter.
function moveLetter(step) {
  var t = text();
  if (!t) return;
  var i = t.selectionEnd > t.selectionStart ? t.selectionStart + step : (step > 0 ? 0 : t.text.length - 1);
  i = Math.max(0, Math.min(t.text.length - 1, i));
  if (!t.isEditing) t.enterEditing();
  t.selectionStart = i;
  t.selectionEnd = i + 1;
  canvas.requestRenderAll();
}

$('#btnPreviousLetter').on('click', function () { moveLetter(-1); });
$('#btnNextLetter').on('click', function () { moveLetter(1); });

function deleteSelected() {
  canvas.getActiveObjects().forEach(function (o) { canvas.remove(o); });
  canvas.discardActiveObject();
  changed();
}

function CopyObject() {
  if (active()) active().clone(function (c) { clipboard = c; }, lockProperties);
}

function CutObject() {
  CopyObject();
  deleteSelected();
}

// Each paste lands 10 pixels further from its source.
function PasteObject() {
  if (!clipboard) return;
  clipboard.clone(function (c) {
    canvas.discardActiveObject();
    c.set({ left: c.left + 10, top: c.top + 10 });
    if (c.type === 'activeSelection') {
      c.canvas = canvas;
      c.forEachObject(function (o) { canvas.add(o); });
      c.setCoords();
    }
    else canvas.add(c);
    clipboard.set({ left: clipboard.left + 10, top: clipboard.top + 10 });
    canvas.setActiveObject(c);
    changed();
  }, lockProperties);
}

function selectAllObjects() {
  canvas.discardActiveObject();
  canvas.setActiveObject(new fabric.ActiveSelection(canvas.getObjects(), { canvas: canvas }));
  canvas.requestRenderAll();
}

function MoveLeft() {
  var o = active();
  if (!o) return;
  o.set('left', o.left - 10).setCoords();
  changed();
}

function load(json, done) {
  canvas.loadFromJSON(json, function () {
    canvas.renderAll();
    if (done) done();
  });
}

function undoObject() {
  if (undoStack.length < 2) return;
  redoStack.push(undoStack.pop());
  load(undoStack[undoStack.length - 1]);
  isUpdated = true;
}

function redoObject() {
  if (!redoStack.length) return;
  undoStack.push(redoStack.pop());
  load(undoStack[undoStack.length - 1]);
  isUpdated = true;
}

function groupObjects() {
  if (active() && active().type === 'activeSelection') {
    active().toGroup();
    changed();
  }
}

function ungroupObjects() {
  if (active() && active().type === 'group') {
    active().toActiveSelection();
    changed();
  }
}

function setLock(locked) {
  if (!active()) return;
  lockProperties.forEach(function (name) { active().set(name, locked); });
  changed();
}

function lockObject() { setLock(true); }
function unlockObject() { setLock(false); }

function stack(action) {
  if (!active()) return;
  canvas[action](active());
  changed();
}

function sendBackwards() { stack('sendBackwards'); }
function sendToBack() { stack('sendToBack'); }
function bringForward() { stack('bringForward'); }
function bringToFront() { stack('bringToFront'); }

function clearAllCanvasObjects() {
  canvas.clear();
  openPath = '';
  reset();
}

function getCanvasObjects() { return canvas.getObjects().length; }
function getIsUpdated() { return isUpdated; }
function setIsUpdated(value) { isUpdated = !!value; }
function setOpenPathName(path) { openPath = path; }

function getDatalessJson() {
  return JSON.stringify({ FileContent: JSON.stringify(canvas.toDatalessJSON(lockProperties)), Path: openPath });
}

// A loaded design counts as unchanged.
function _loadJSON(content, path) {
  openPath = path;
  load(content, function () {
    canvas.getObjects().forEach(function (o) { if (o.fontFamily) useFont(o.fontFamily); });
    reset();
  });
}

function rasterize() { return canvas.toDataURL({ format: 'png' }); }
function rasterize3x() { return canvas.toDataURL({ format: 'png', multiplier: 3 }); }
function rasterizeSVG() { return canvas.toSVG(); }
function CloseApplication() { bridge.closeApplication(); }

function addSvg(url) {
  fabric.loadSVGFromURL(url, function (objects, options) {
    add(fabric.util.groupSVGElements(objects, options).set({ left: 20, top: 20 }));
  });
}

function setBackground(url) {
  fabric.Image.fromURL(url, function (img) {
    img.set({ scaleX: canvas.width / img.width, scaleY: canvas.height / img.height });
    canvas.setBackgroundImage(img, changed);
  });
}

function fileUrl(path) {
  path = path.replace(/\\/g, '/');
  return encodeURI((path[0] === '/' ? 'file://' : 'file:///') + path);
}

// Each font of the bound font list becomes an @font-face and an entry of the font list.
function loadFonts() {
  return bridge.getFonts().then(function (fonts) {
    var css = '', list = $('#fontList').empty();
    fonts.forEach(function (font) {
      css += '@font-face { font-family: "' + font.FontName + '"; src: url(data:font/opentype;base64,' + font.DescryptedFont + '); }\n';
      list.append($('<option>').text(font.FontName));
    });
    $('#fonts').text(css);
  });
}

$('#fontList').on('change', function () {
  setStyle('fontFamily', this.value);
  useFont(this.value);
});

function panel(id, folder, items, onClick) {
  items.then(function (names) {
    names.forEach(function (name) {
      $('<img>').attr({ src: folder + '/' + name, title: name }).appendTo('#' + id)
        .on('click', function () { onClick(new URL(folder + '/' + name, location.href).href); });
    });
  });
}

$('#btnImportImage').on('click', function () {
  bridge.importImage().then(function (path) { if (path) fabric.Image.fromURL(fileUrl(path), add); });
});

$('#btnImportSvg').on('click', function () {
  bridge.importSvg().then(function (path) { if (path) addSvg(fileUrl(path)); });
});

$('#btnPackageFonts').on('click', function () {
  bridge.getPackageFontList().then(function (json) {
    var list = $('#packageFonts').empty();
    (json ? JSON.parse(json) : []).forEach(function (font) {
      var download = $('<button>').text('Download').on('click', function () { bridge.downloadFontByID(font.ID).then(loadFonts); });
      $('<li>').text(font.FontName + ' ').append(download).appendTo(list);
    });
  });
});

reset();
CefSharp.BindObjectAsync('bridge').then(function () {
  loadFonts();
  panel('basicShapes', 'Shapes/Basic', bridge.getBasicShapes(), addSvg);
  panel('advanceShapes', 'Shapes/Advanced', bridge.getAdvanceShapes(), addSvg);
  panel('generalItems', 'DecorativeItem/General', bridge.getGeneralDecorativeItems(), addSvg);
  panel('dividerItems', 'DecorativeItem/Dividers', bridge.getDividerDecorativeItems(), addSvg);
  panel('backgrounds', 'Background/Small', bridge.getBackgroundItems(), setBackground);
});
