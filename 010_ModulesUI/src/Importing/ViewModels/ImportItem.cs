/*
 * Holds one file's entry in the import queue as bindable state. Every property setter goes through
 * Set, so the bound view hears of each real change. Serialize writes the file location, title, in
 * and out points, still frame, still flag, state and optional import location to an element, and
 * Create rebuilds an item from such an element. Every other property, including the comment, the
 * reader results and the progress, is left out and comes back at its default. Numbers use the
 * invariant culture both ways, so a session written under one locale reads back the same under
 * another.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Media;
using System.Xml.Linq;
using Components.UI.Services.Interfaces.Entities;

namespace Modules.UI.Importing.ViewModels
{
    /// <summary>
    /// One file in the media import queue: what the reader found in it, the part to import
    /// (in/out points, the frame for a still), where it goes and how far its import got.
    /// </summary>
    public class ImportItem : ImportViewModel
    {
        /// <summary>
        /// Backing fields of the properties below. Nothing else writes them, so every change passes
        /// through Set and raises PropertyChanged.
        /// </summary>
        private string _title, _comment;
        private double _inpoint, _outpoint, _frameposition, _clipDuration, _fullDuration, _framerate, _progress;
        private int _frameWidth, _frameHeight;
        private bool _isClip, _isAudio, _isSHQ, _isMov, _isProRes, _hasAlpha, _clipAsStill, _readerHasError;
        private bool _isSelected, _isProcessing, _isTopbarVisible, _isBottombarVisible;
        private bool _isTitleFieldInEdit, _isTitleFieldSelected, _isCommentFieldInEdit, _isCommentFieldSelected;
        private string _importLocation;
        private ImportProcessingState _state;
        private ImageSource _thumbnail;

        public ImportItem(string fileLocation)
        {
            FileLocation = fileLocation;
            // The title starts as the file name without its extension, so D:\media\clip.mov gives
            // "clip". A null location gives an empty title instead of null.
            _title = Path.GetFileNameWithoutExtension(fileLocation ?? string.Empty);
        }

        public string FileLocation { get; }
        /// <summary>
        /// Serialize does not store this list, so Create returns an item with it empty.
        /// </summary>
        public List<string> AdditionalFiles { get; } = new List<string>();

        public string Title { get { return _title; } set { Set(ref _title, value); } }
        public string Comment { get { return _comment; } set { Set(ref _comment, value); } }
        public double Inpoint { get { return _inpoint; } set { Set(ref _inpoint, value); } }
        public double Outpoint { get { return _outpoint; } set { Set(ref _outpoint, value); } }
        public double Frameposition { get { return _frameposition; } set { Set(ref _frameposition, value); } }
        public double ClipDuration { get { return _clipDuration; } set { Set(ref _clipDuration, value); } }
        public double FullDuration { get { return _fullDuration; } set { Set(ref _fullDuration, value); } }
        public double Framerate { get { return _framerate; } set { Set(ref _framerate, value); } }
        public int FrameWidth { get { return _frameWidth; } set { Set(ref _frameWidth, value); } }
        public int FrameHeight { get { return _frameHeight; } set { Set(ref _frameHeight, value); } }
        public bool IsClip { get { return _isClip; } set { Set(ref _isClip, value); } }
        public bool IsAudio { get { return _isAudio; } set { Set(ref _isAudio, value); } }
        public bool IsSHQ { get { return _isSHQ; } set { Set(ref _isSHQ, value); } }
        public bool IsMov { get { return _isMov; } set { Set(ref _isMov, value); } }
        public bool IsProRes { get { return _isProRes; } set { Set(ref _isProRes, value); } }
        public bool HasAlpha { get { return _hasAlpha; } set { Set(ref _hasAlpha, value); } }
        public bool ClipAsStill { get { return _clipAsStill; } set { Set(ref _clipAsStill, value); } }
        public bool ReaderHasError { get { return _readerHasError; } set { Set(ref _readerHasError, value); } }
        public bool IsSelected { get { return _isSelected; } set { Set(ref _isSelected, value); } }
        public bool IsProcessing { get { return _isProcessing; } set { Set(ref _isProcessing, value); } }
        public bool IsTopbarVisible { get { return _isTopbarVisible; } set { Set(ref _isTopbarVisible, value); } }
        public bool IsBottombarVisible { get { return _isBottombarVisible; } set { Set(ref _isBottombarVisible, value); } }
        public bool IsTitleFieldInEdit { get { return _isTitleFieldInEdit; } set { Set(ref _isTitleFieldInEdit, value); } }
        public bool IsTitleFieldSelected { get { return _isTitleFieldSelected; } set { Set(ref _isTitleFieldSelected, value); } }
        public bool IsCommentFieldInEdit { get { return _isCommentFieldInEdit; } set { Set(ref _isCommentFieldInEdit, value); } }
        public bool IsCommentFieldSelected { get { return _isCommentFieldSelected; } set { Set(ref _isCommentFieldSelected, value); } }
        public double Progress { get { return _progress; } set { Set(ref _progress, value); } }
        public string ImportLocation { get { return _importLocation; } set { Set(ref _importLocation, value); } }
        public ImportProcessingState State { get { return _state; } set { Set(ref _state, value); } }
        public ImageSource Thumbnail { get { return _thumbnail; } set { Set(ref _thumbnail, value); } }

        /// <summary>The item as the session stores it: the file and what the user chose for it.</summary>
        public XElement Serialize()
        {
            // Inpoint 1.5 is written "1.5" even where the current culture writes "1,5". The still
            // flag becomes "true" or "false" and the state becomes its enum name, and Create
            // compares both ignoring case.
            var element = new XElement("item",
                new XAttribute("location", FileLocation ?? string.Empty),
                new XAttribute("title", Title ?? string.Empty),
                new XAttribute("inpoint", Inpoint.ToString(CultureInfo.InvariantCulture)),
                new XAttribute("outpoint", Outpoint.ToString(CultureInfo.InvariantCulture)),
                new XAttribute("frameposition", Frameposition.ToString(CultureInfo.InvariantCulture)),
                new XAttribute("clipasstill", ClipAsStill.ToString().ToLower()),
                new XAttribute("state", State.ToString()));
            // The import location is written only when it is set; without it, Create reads the
            // location back as null.
            if (!string.IsNullOrEmpty(ImportLocation))
                element.Add(new XAttribute("importlocation", ImportLocation));
            return element;
        }

        /// <summary>An item read back from Serialize's element; null when it names no file.</summary>
        public static ImportItem Create(XElement element)
        {
            // A null element, or a missing or empty location attribute, yields null, because the
            // explicit string conversion of a missing attribute is null.
            string location = (string)element?.Attribute("location");
            if (string.IsNullOrEmpty(location))
                return null;

            var item = new ImportItem(location);
            // A missing title keeps the file-name default from the constructor, while an empty
            // attribute sets an empty title.
            item.Title = (string)element.Attribute("title") ?? item.Title;
            // Missing or unreadable numbers become 0 through ReadDouble.
            item.Inpoint = ReadDouble(element, "inpoint");
            item.Outpoint = ReadDouble(element, "outpoint");
            item.Frameposition = ReadDouble(element, "frameposition");
            // Only "true", in any case, gives a still; a missing attribute or any other text gives
            // false.
            item.ClipAsStill = string.Equals((string)element.Attribute("clipasstill"), "true", StringComparison.OrdinalIgnoreCase);
            item.ImportLocation = (string)element.Attribute("importlocation");
            ImportProcessingState state;
            // A missing or unknown state leaves the item in the enum's default state.
            if (Enum.TryParse((string)element.Attribute("state"), true, out state))
                item.State = state;
            return item;
        }

        private static double ReadDouble(XElement element, string name)
        {
            double value;
            // NumberStyles.Float accepts a sign, a decimal point, an exponent and surrounding
            // spaces, but no thousands separators, so "1e3" reads 1000 and "1,000" reads 0.
            return double.TryParse((string)element.Attribute(name), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0;
        }
    }
}
