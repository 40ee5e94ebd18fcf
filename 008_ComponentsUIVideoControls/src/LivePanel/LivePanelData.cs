/*
 * Holds the persisted layout of a live panel of toggle buttons. LivePanelData keeps eight presets
 * of sixteen slots as one flat list of StringData entries, along with editable preset display
 * names and the name of the active preset. Each StringData pairs WPF objects (brushes, images,
 * alignments, underlines) with string twins; many of the objects are marked XmlIgnore, so Init3
 * must run after loading to rebuild them from the strings. Both classes raise PropertyChanged and
 * set DataChanged only while neither Constructing nor DeserializingData is set, and Constructing
 * starts true. SaveToSession writes the serialized object into the session handler under an
 * element named by Id, either when DataChanged is set or when forced, and the handler's
 * SaveForExit event triggers the same save; RetrieveSessionXml reads that element back under a
 * lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Xml.Schema;
using System.Windows.Media.Effects;
using System.Timers;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Media;
using System.IO;
using System.Windows.Media.Imaging;
using Components.UI.Controls;

namespace Components.UI.VideoControls.LivePanel
{
    /// <summary>
    /// Live Panel data configuration settings
    /// </summary>
    public class LivePanelData : INotifyPropertyChanged
    {
        /// <summary>
        /// Number of presets
        /// </summary>
        public const int Presets = 8;

        /// <summary>
        /// Number of slots per preset
        /// </summary>
        public const int Slots = 16;

        /// <summary>
        /// Constructing data
        /// </summary>
        public bool Constructing { get; set; } = true;

        #region Member Declarations
        /// <summary>
        /// Session ID
        /// </summary>
        private string _id;
        /// <summary>
        /// Holds a display name, not an index; GetActivePreset maps it back to an index by
        /// comparing it against the eight PresetNName values.
        /// </summary>
        private string _activePreset;
        /// <summary>
        /// Display names default to localized strings and are separate from the internal "presetN"
        /// keys stored in StringData.Preset, so renaming a preset never touches slot data.
        /// </summary>
        private string _preset1Name = Framework.UI.Localization.Strings.Preset1;
        private string _preset2Name = Framework.UI.Localization.Strings.Preset2;
        private string _preset3Name = Framework.UI.Localization.Strings.Preset3;
        private string _preset4Name = Framework.UI.Localization.Strings.Preset4;
        private string _preset5Name = Framework.UI.Localization.Strings.Preset5;
        private string _preset6Name = Framework.UI.Localization.Strings.Preset6;
        private string _preset7Name = Framework.UI.Localization.Strings.Preset7;
        private string _preset8Name = Framework.UI.Localization.Strings.Preset8;
        /// <summary>
        /// A flat list ordered preset by preset and slot by slot, as Init builds it;
        /// GetActivePresetSlot relies on that order.
        /// </summary>
        private List<StringData> _listOfData;
        private LivePanelMatrix _theMatrix;
        #endregion Member Declarations

        #region Constractuor Destructor
        /// <summary>
        /// Default constructor
        /// </summary>
        public LivePanelData()
        {
            // The event now holds a reference to this instance, and the class never unsubscribes,
            // so every constructed LivePanelData reaches OnAppExit when the session handler raises
            // SaveForExit.
            Config.SessionHandler.GetSessionHandler().SaveForExit += OnAppExit;
            // The matrix is sized from RowMax, which is 4.
            TheMatrix = new LivePanelMatrix(RowMax);
            // This constructor leaves the list empty instead of calling Init, so an instance built
            // through it (XmlSerializer requires a parameterless constructor) holds no slots until
            // Init runs or a list is assigned.
            ListOfData = new List<StringData>();
        }

        /// <summary>
        /// Constructor with name
        /// </summary>
        /// <param name="id"></param>
        public LivePanelData(string id)
        {
            // Constructing is still true at this point, so these setters raise no PropertyChanged
            // and do not mark DataChanged.
            Id = id;
            Config.SessionHandler.GetSessionHandler().SaveForExit += OnAppExit;
            TheMatrix = new LivePanelMatrix(RowMax);
            ListOfData = new List<StringData>();
            // Fills the empty list with 128 default entries.
            Init();
        }

        /// <summary>
        /// Init method
        /// </summary>
        public void Init()
        {
            // Builds 8 × 16 = 128 entries and appends them to whatever the list already holds. A
            // second call appends another 128 entries with the same preset/slot keys, and
            // ResetPreset's FindIndex would then reset only the first copy of each.
            foreach (var preset in Enumerable.Range(0, Presets))
            {
                foreach (var slot in Enumerable.Range(0, Slots))
                {
                    // Example: preset 0, slot 4 gives Preset "preset1", Slot 4 and both labels
                    // "5", so slot numbers are zero-based while labels are one-based. Passing
                    // "[none]" to the state setters does not create a macros object.
                    StringData stringData = new StringData
                    {
                        Preset = "preset" + (preset + 1).ToString(),//make this unique by combining the preset
                        Slot = slot,
                        TButtonOnLabel = (slot + 1).ToString(),
                        TButtonOffLabel = (slot + 1).ToString(),
                        OffState = "[none]",
                        OnState = "[none]"
                    };
                    ListOfData.Add(stringData);
                }
            }
        }

        /// <summary>
        /// converting Content of StringData from string to Brush
        /// </summary>
        public void Init3()
        {
            // Each entry's conversions share one try block. The first conversion that throws, such
            // as an unparsable colour string, skips every remaining conversion for that entry
            // only, and the next entry is still processed.
            ListOfData.ForEach(data =>
            {
                try
                {
                    #region font alignment
              
                    // Assigning the background through its property also rewrites OnBrush from the
                    // brush's string form. A null or empty string keeps the background that the
                    // StringData constructor set.
                    if (!string.IsNullOrEmpty(data.OnBrush))
                    {
                        data.TButtonOnBackground = (SolidColorBrush)new BrushConverter().ConvertFromString(data.OnBrush);
                    }
                    if (!string.IsNullOrEmpty(data.OffBrush))
                    {
                        data.TButtonOffBackground = (SolidColorBrush)new BrushConverter().ConvertFromString(data.OffBrush);
                    }

                    // new Uri(string) needs an absolute URI; a relative path throws here, and
                    // through the catch it skips all the text settings below for this entry.
                    if (!string.IsNullOrEmpty(data.ImageONSourcePath))
                    {
                        data.ImageONSource = new BitmapImage(new Uri(data.ImageONSourcePath));
                    }

                    if (!string.IsNullOrEmpty(data.ImageOFFSourcePath))
                    {
                        data.ImageOFFSource = new BitmapImage(new Uri(data.ImageOFFSourcePath));
                    }

                    // StringData gives the colour strings a default of "#FFFFFFFF", so this branch
                    // usually runs. The TextONColour setter then writes the brush's string form
                    // back to TextONColourString.
                    if (!string.IsNullOrEmpty(data.TextONColourString))
                    {
                        data.TextONColour = (SolidColorBrush)new BrushConverter().ConvertFromString(data.TextONColourString);
                    }

                    if (!string.IsNullOrEmpty(data.TextOFFColourString))
                    {
                        data.TextOFFColour = (SolidColorBrush)new BrushConverter().ConvertFromString(data.TextOFFColourString);
                    }

                    // Only the exact string "Normal" maps to Normal. Any other non-empty value,
                    // including weight names such as "Light" or "SemiBold", becomes Bold.
                    if (!string.IsNullOrEmpty(data.ONFontWeightString))
                    {
                        data.ONFontWeight = data.ONFontWeightString == "Normal" ? FontWeights.Normal : FontWeights.Bold;
                    }

                    if (!string.IsNullOrEmpty(data.OFFFontWeightString))
                    {
                        data.OFFFontWeight = data.OFFFontWeightString == "Normal" ? FontWeights.Normal : FontWeights.Bold;
                    }

                    // "Normal" stays Normal; any other non-empty value, including "Oblique",
                    // becomes Italic.
                    if (!string.IsNullOrEmpty(data.ONTextStyleString))
                    {
                        data.ONTextStyle = data.ONTextStyleString == "Normal" ? FontStyles.Normal : FontStyles.Italic;
                    }

                    if (!string.IsNullOrEmpty(data.OFFTextStyleString))
                    {
                        data.OFFTextStyle = data.OFFTextStyleString == "Normal" ? FontStyles.Normal : FontStyles.Italic;
                    }

                    // Compares against the enum member names. "Center" and "Left" map directly,
                    // and any other text, including "Stretch" or a misspelling, falls through to
                    // Right.
                    if (!string.IsNullOrEmpty(data.OFFTextHorizontal))
                    {
                        data.OFFHorizontalText = data.OFFTextHorizontal == HorizontalAlignment.Center.ToString() ? HorizontalAlignment.Center : data.OFFTextHorizontal == HorizontalAlignment.Left.ToString() ? HorizontalAlignment.Left : HorizontalAlignment.Right;
                    }

                    if (!string.IsNullOrEmpty(data.ONTextHorizontal))
                    {
                        data.ONHorizontalText = data.ONTextHorizontal == HorizontalAlignment.Center.ToString() ? HorizontalAlignment.Center : data.ONTextHorizontal == HorizontalAlignment.Left.ToString() ? HorizontalAlignment.Left : HorizontalAlignment.Right;
                    }

                    // "Center" and "Top" map directly; any other non-empty text, including
                    // "Stretch", becomes Bottom.
                    if (!string.IsNullOrEmpty(data.OFFTextVertical))
                    {
                        data.OFFVerticalText = data.OFFTextVertical == VerticalAlignment.Center.ToString() ? VerticalAlignment.Center : data.OFFTextVertical == VerticalAlignment.Top.ToString() ? VerticalAlignment.Top : VerticalAlignment.Bottom;
                    }

                    if (!string.IsNullOrEmpty(data.ONTextVertical))
                    {
                        data.ONVerticalText = data.ONTextVertical == VerticalAlignment.Center.ToString() ? VerticalAlignment.Center : data.ONTextVertical == VerticalAlignment.Top.ToString() ? VerticalAlignment.Top : VerticalAlignment.Bottom;
                    }

                    // Unlike the fields above, underline is always assigned. An empty string gives
                    // null, meaning no underline, while any non-empty string, whatever it says,
                    // gives the standard underline; the setter then replaces the string with the
                    // collection's ToString form.
                    data.ONTextUnderline = string.IsNullOrEmpty(data.ONTextUnderlineString) ? null : TextDecorations.Underline;
                    data.OFFTextUnderline = string.IsNullOrEmpty(data.OFFTextUnderlineString) ? null : TextDecorations.Underline;
                    #endregion
                }
                catch
                {

                }
            });
        }
        #endregion Constractuor Destructor

        #region Member Properties

        /// <summary>
        /// unique name assigned
        /// </summary>
        public string Id
        {
            get { return _id; }
            set
            {
                // SaveToSession uses Id as an XML element name and RetrieveSessionXml uses it as
                // the lookup key, so it must be a valid XML name: new XElement(Id, ...) converts
                // it to an XName, and that conversion throws otherwise.
                _id = value;
                OnPropertyChanged();
            }
        }

        
        /// <summary>
        /// Ignore property changed notification when loading a layout
        /// </summary>
        public bool IgnoreUpdating { get; set; }

        /// <summary>
        /// Name of the Active preset
        /// </summary>
        public string ActivePreset
        {
            get { return _activePreset; }
            set
            {
                // If the value matches none of the PresetNName values, GetActivePreset returns -1.
                _activePreset = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Renaming the active preset leaves ActivePreset holding the old text, so GetActivePreset
        /// stops finding it unless ActivePreset is updated as well.
        /// </summary>
        public string Preset1Name
        {
            get => _preset1Name;
            set
            {
                _preset1Name = value;
                OnPropertyChanged();
            }
        }
        public string Preset2Name
        {
            get => _preset2Name;
            set
            {
                _preset2Name = value;
                OnPropertyChanged();
            }
        }

        public string Preset3Name
        {
            get => _preset3Name;
            set
            {
                _preset3Name = value;
                OnPropertyChanged();
            }
        }
        public string Preset4Name
        {
            get => _preset4Name;
            set
            {
                _preset4Name = value;
                OnPropertyChanged();
            }
        }
        public string Preset5Name
        {
            get => _preset5Name;
            set
            {
                _preset5Name = value;
                OnPropertyChanged();
            }
        }
        public string Preset6Name
        {
            get => _preset6Name;
            set
            {
                _preset6Name = value;
                OnPropertyChanged();
            }
        }
        public string Preset7Name
        {
            get => _preset7Name;
            set
            {
                _preset7Name = value;
                OnPropertyChanged();
            }
        }
        public string Preset8Name
        {
            get => _preset8Name;
            set
            {
                _preset8Name = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// list of button setting data
        /// </summary>
        public List<StringData> ListOfData
        {
            get { return _listOfData; }
            set
            {
                // Replacing the whole list raises a notification, but adding or replacing items
                // inside it, as Init and ResetPreset do, raises none.
                _listOfData = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// used to create highlighter for region precision
        /// </summary>
        public LivePanelMatrix TheMatrix
        {
            get { return _theMatrix; }
            // This setter raises no notification and does not set DataChanged.
            set { _theMatrix = value; }
        }

        #endregion Member Properties

        #region EventHandlers

        /// <summary>
        /// Property value updated event handler
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion EventHandlers

        #region BindableNotifyPropertyChanged
        /// <summary>
        /// on property changed
        /// </summary>
        /// <param name="propertyName"></param>
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            // Either flag suppresses both the event and the DataChanged marking. Constructing
            // starts true and nothing in this class clears it, so the owner must set it to false
            // before edits count as changes.
            if (DeserializingData || Constructing)
            {
                return;
            }

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            // Setting DataChanged is what lets SaveToSession write without force; the event is
            // raised before the flag is set.
            DataChanged = true;
        }
        #endregion BindableNotifyPropertyChanged

        #region RetrieveData
        /// <summary>
        /// Method to serialize the class objects
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dataToSerialize"></param>
        /// <returns></returns>
        public static string SerializeToXML<T>(T dataToSerialize)
        {
            try
            {
                // XmlSerializer writes the public read/write members of T and skips those marked
                // XmlIgnore. For LivePanelData that includes the whole list and the public flags
                // Constructing, IgnoreUpdating, DeserializingData and DataChanged.
                StringWriter stringwriter = new StringWriter();
                var serializer = new XmlSerializer(typeof(T));
                serializer.Serialize(stringwriter, dataToSerialize);
                return stringwriter.ToString();
            }
            catch
            {
                // A bare throw rethrows with the original stack trace, so callers see the same
                // exception they would see without the try.
                throw;
            }
        }

        /// <summary>
        /// Method to de-serialize class objects
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="xmlText"></param>
        /// <returns></returns>
        public static T DeserializeToClassObject<T>(string xmlText)
        {
            // For XML Serialization
            try
            {
                // XmlSerializer creates each object through its parameterless constructor. For
                // LivePanelData that also subscribes the new instance to SaveForExit, and each
                // StringData constructor runs its resource lookup.
                System.IO.StringReader stringReader = new System.IO.StringReader(xmlText);
                var serializer = new XmlSerializer(typeof(T));
                // Malformed XML, or a root element that does not match T, makes Deserialize throw
                // an InvalidOperationException, which is rethrown unchanged.
                return (T)serializer.Deserialize(stringReader);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Set to true when de-serializing the class data
        /// </summary>
        public bool DeserializingData { get; set; }

        /// <summary>
        /// Indicates data has been changed, and should be saved to session
        /// </summary>
        public bool DataChanged { get; set; }


        /// <summary>
        /// Reset preset
        /// </summary>
        /// <param name="reset_preset"></param>
        public void ResetPreset(int reset_preset)
        {
            // Only the sixteen entries of the given preset are touched. reset_preset is
            // zero-based, so passing 2 resets the entries keyed "preset3".
            foreach (int slot in Enumerable.Range(0, Slots))
            {
                // FindIndex returns only the first match; a missing entry yields -1 and is skipped
                // rather than recreated.
                var indexOf = ListOfData.FindIndex(c => c.Preset == "preset" + (reset_preset + 1).ToString() && c.Slot == slot);
                if (indexOf != -1)
                {
                    // Swaps in a fresh entry with constructor defaults, which drops the old macros
                    // object, colours, images and spans. Replacing a list element raises no
                    // PropertyChanged and sets no DataChanged, so the reset is saved only if
                    // another change set the flag or the save is forced.
                    ListOfData[indexOf] = new StringData
                    {
                        Preset = "preset" + (reset_preset + 1).ToString(),//make this unique by combining the preset
                        Slot = slot,
                        TButtonOnLabel = (slot + 1).ToString(),
                        TButtonOffLabel = (slot + 1).ToString(),
                        OffState = "[none]",
                        OnState = "[none]"
                    };
                }

            }
        }

        /// <summary>
        /// On app Exit save the data to XML
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnAppExit(object sender, EventArgs e)
        {
            // force defaults to false, so this writes only when DataChanged is already set.
            SaveToSession();
        }

        /// <summary>
        /// Get the active preset slot
        /// </summary>
        /// <param name="SelectedPresetIndex"></param>
        /// <param name="slot"></param>
        /// <returns></returns>
        public StringData GetActivePresetSlot(int SelectedPresetIndex, int slot)
        {
            // Returns null when no preset is active. Otherwise the lookup ignores the active name:
            // it skips SelectedPresetIndex × 16 entries and takes the first entry with a matching
            // slot. Example: index 2, slot 5 skips 32 entries and lands on "preset3" slot 5, the
            // 38th entry. Index 8 or higher skips all 128 entries and yields null, while a
            // negative count makes Skip skip nothing.
            if (string.IsNullOrEmpty(ActivePreset)) return null;

            //find data in active preset
            return ListOfData.Skip(SelectedPresetIndex*Slots).FirstOrDefault(data => data.Slot == slot);
        }
        #endregion RetrieveData

        /// <summary>
        /// Get current preset index
        /// </summary>
        /// <returns></returns>
        public int GetActivePreset()
        {
            // Checks the preset names in order, so if two presets share a name the lower index
            // wins. It returns -1 when ActivePreset is empty or matches no name.
            if (string.IsNullOrEmpty(ActivePreset)) return -1;

            if (ActivePreset == Preset1Name) return 0;

            if (ActivePreset == Preset2Name) return 1;

            if (ActivePreset == Preset3Name) return 2;

            if (ActivePreset == Preset4Name) return 3;

            if (ActivePreset == Preset5Name) return 4;

            if (ActivePreset == Preset6Name) return 5;

            if (ActivePreset == Preset7Name) return 6;

            if (ActivePreset == Preset8Name) return 7;

            return -1;
        }

        public void SetActivePreset(int presetIndex)
        {
            // Maps indexes 0 to 7 to the matching display name; any other value leaves
            // ActivePreset unchanged and raises nothing.
            if (presetIndex == 0) ActivePreset = Preset1Name;
            else if (presetIndex == 1) ActivePreset = Preset2Name;
            else if (presetIndex == 2) ActivePreset = Preset3Name;
            else if (presetIndex == 3) ActivePreset = Preset4Name;
            else if (presetIndex == 4) ActivePreset = Preset5Name;
            else if (presetIndex == 5) ActivePreset = Preset6Name;
            else if (presetIndex == 6) ActivePreset = Preset7Name;
            else if (presetIndex == 7) ActivePreset = Preset8Name;


        }

        /// <summary>
        /// reset all buttons IsAlreadySpanning =false
        /// </summary>
        public void ResetMatrixIsAlreadySpanning()
        {
            // Clears the flag on every entry of every preset. IsAlreadySpanning raises no
            // notification, so DataChanged is not set by this.
            ListOfData.ForEach(data => data.IsAlreadySpanning = false);
        }

        /// <summary>
        /// Save to Session
        /// </summary>
        /// <param name="force"></param>
        public void SaveToSession(bool force = false)
        {
            if (DataChanged || force)
            {
                if (Id == null)
                {
                    // A null Id shows a modal warning on the calling thread and skips the save
                    // entirely.
                    MessageBox.Show("Delete your session", "Configuration", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }

                // Serializes the whole object, every preset's slots included, and parses it so it
                // can be nested. The wrapper element is named by Id, and its only child is the
                // LivePanelData root element that RetrieveSessionXml looks for.
                XElement xElement = XElement.Parse(SerializeToXML(this));
                // DataChanged is not cleared here, so it stays true and the exit handler writes
                // again later.
                Config.SessionHandler.GetSessionHandler().SetXmlElement(new XElement(Id, xElement), true);
            }

        }

        //object for thread safeness
        private object retrieveSessionXMLLock = new object();

        /// <summary>
        /// Retrieves Session XML
        /// </summary>
        /// <returns></returns>
        internal XElement RetrieveSessionXml()
        {
            // Get Data from Session xml
            var dataFromSession = Config.SessionHandler.GetSessionHandler().GetXmlElement(Id);
            // With no stored element for this Id, deserialization is skipped and null is returned.
            if (dataFromSession != null)
            {
                // The child must be named after the class, matching the root element that
                // SaveToSession nests under the Id element.
                XElement xData = dataFromSession.Element(nameof(LivePanelData));
                // The lock is per instance, so it only keeps concurrent calls on this object from
                // interleaving their flag set-and-clear pairs.
                lock (retrieveSessionXMLLock)
                {
                    // While set, these flags silence notifications on this object and on its
                    // current entries. If deserialization throws, the lines that clear them never
                    // run and notifications stay off.
                    DeserializingData = true;

                    ListOfData.ForEach(data => data.DeserializingData = true);

                    DeserializeToClassObject<LivePanelData>(xData.ToString());
                    DeserializingData = false;
                    ListOfData.ForEach(data => data.DeserializingData = false);
                }
            }

            // Returns the whole Id wrapper element, not its LivePanelData child.
            return dataFromSession;
        }
        #region Rows and Columns 
        /// <summary>
        /// Maximum 4 columns
        /// </summary>
        public const int ColumnMax = 4;

        /// <summary>
        /// Maximum 4 rows
        /// </summary>
        public const int RowMax = 4;
        #endregion Rows and Columns

    
       

    }



    /// <summary>
    /// data to be stored in session
    /// </summary>
    public class StringData : INotifyPropertyChanged
    {
        /// <summary>
        /// Constructing data
        /// </summary>
        public bool Constructing { get; set; } = true;

        #region Member Declarations
        /// <summary>
        /// Holds the internal one-based key "presetN", not the preset's display name.
        /// </summary>
        private string _preset;
        private int _slot;
        /// <summary>
        /// A null value is stored as is, but the property getter reports it as false.
        /// </summary>
        private bool? _isTwoStateMode;

        private string _tButtonOnLabel;
        private Brush _tButtonOnBackground;
        /// <summary>
        /// The string twins such as _onBrush are what get serialized; the Brush and ImageSource
        /// fields beside them are XmlIgnore'd and rebuilt by LivePanelData.Init3.
        /// </summary>
        private string _onBrush;

        private string _tButtonOffLabel;
        private Brush _tButtonOffBackground;
        private string _offBrush;

        private string _imageONSourcePath;
        private ImageSource _imageONSource;

        private string _imageOFFSourcePath;

        private ImageSource _imageOFFSource;

        /// <summary>
        /// The spans are stored as labelled text; ColumnSpanInt and RowSpanInt derive their
        /// integers from it, and ResetColRowSpan restores exactly these strings.
        /// </summary>
        private string _columnSpan = "Width:  1";
        private string _rowSpan = "Height:  1";

        private Brush _textOnColour;
        /// <summary>
        /// Opaque white in #AARRGGBB form; the TextONColour getter parses it whenever no brush is
        /// set.
        /// </summary>
        private string _textOnColourString = "#FFFFFFFF";

        private Brush _textOffColour;
        private string _textOffColourString = "#FFFFFFFF";

        /// <summary>
        /// The weights and styles start at Normal together with matching string forms, which Init3
        /// maps back to Normal.
        /// </summary>
        private FontWeight _onFontWeight = FontWeights.Normal;
        private string _onFontWeightString = FontWeights.Normal.ToString();

        private FontWeight _offFontWeight = FontWeights.Normal;
        private string _offFontWeightString = FontWeights.Normal.ToString();

        private FontStyle _onTextStyle = FontStyles.Normal;
        private string _onTextStyleString = FontStyles.Normal.ToString();

        private FontStyle _offTextStyle = FontStyles.Normal;
        private string _offTextStyleString = FontStyles.Normal.ToString();

        /// <summary>
        /// The underline collections and strings start null, which means no underline; Init3 treats
        /// an empty string the same way.
        /// </summary>
        private TextDecorationCollection _onTextUnderline;
        private string _onTextUnderlineString;

        private TextDecorationCollection _offTextUnderline;
        private string _offTextUnderlineString;

        /// <summary>
        /// The alignment strings default to "Center", which Init3 maps to Center.
        /// </summary>
        private string _onTextHorizontal = "Center";
        private HorizontalAlignment _onHorizontalText = HorizontalAlignment.Center;

        private string _offTextHorizontal = "Center";
        private HorizontalAlignment _offHorizontalText = HorizontalAlignment.Center;

        private double _onTextSize = 16;

        private double _offTextSize = 16;

        private string _onTextVertical = "Center";
        private VerticalAlignment _onVerticalText = VerticalAlignment.Center;

        private string _offTextVertical = "Center";
        private VerticalAlignment _offVerticalText = VerticalAlignment.Center;
        #endregion Member Declarations

        #region Constractuor Destructor
        /// <summary>
        /// Default constructor
        /// </summary>
        public StringData()
        {
            // The backing fields are always null at this point, so both backgrounds come from the
            // application resource "UIButtonBrush". TryFindResource returns null for an unknown
            // key, and the setter then leaves OnBrush unset. During deserialization the stored
            // OnBrush is assigned after this constructor runs and overrides it.
            if (TButtonOnBackground == null)
            {
                TButtonOnBackground = (Brush) Application.Current.TryFindResource("UIButtonBrush");
            }
           
            if (TButtonOffBackground == null)
            {
                TButtonOffBackground = (Brush) Application.Current.TryFindResource("UIButtonBrush");
            }

            // TextUnderline gets a collection with one underline decoration. It is XmlIgnore'd and
            // independent of ONTextUnderline and OFFTextUnderline.
            TextUnderline = new TextDecorationCollection();
            TextDecoration textDecoration = new TextDecoration {Location = TextDecorationLocation.Underline};
            TextUnderline.Add(textDecoration);
        }
        #endregion Constractuor Destructor

        #region Member Properties

        /// <summary>
        /// preset the item belongs to
        /// </summary>
        public string Preset { get => _preset; set { _preset = value; OnPropertyChanged(); } }

        /// <summary>
        /// item slot location
        /// </summary>
        public int Slot { get => _slot; set { _slot = value; OnPropertyChanged(); } }

        /// <summary>
        /// The getter never returns null, because a null backing value reads as false.
        /// </summary>
        public bool? IsTwoStateMode { get => _isTwoStateMode == null ? false : _isTwoStateMode; set { _isTwoStateMode = value; OnPropertyChanged(); } }

        /// <summary>
        /// Button ON label
        /// </summary>
        public string TButtonOnLabel
        {
            get { return _tButtonOnLabel; }
            set
            {
                _tButtonOnLabel = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Button ON background
        /// </summary>
        [XmlIgnore]
        public Brush TButtonOnBackground
        {
            get => _tButtonOnBackground;
            set
            {
                // A null brush is stored, but OnBrush keeps its previous text and nothing is
                // raised, so a later save still writes the old colour.
                _tButtonOnBackground = value;
                if (value != null)
                {
                    OnBrush = value.ToString();
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Button ON background
        /// </summary>
        public string OnBrush { get => _onBrush; set => _onBrush = value; }

        /// <summary>
        /// Button OFF label
        /// </summary>
        public string TButtonOffLabel
        {
            get { return _tButtonOffLabel; }
            set
            {
                _tButtonOffLabel = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Button OFF background
        /// </summary>
        [XmlIgnore]
        public Brush TButtonOffBackground
        {
            get { return _tButtonOffBackground; }
            set
            {
                // Same rule as the ON background: a null value leaves OffBrush unchanged and
                // raises nothing.
                _tButtonOffBackground = value;
                if (value != null)
                {
                    OffBrush = value.ToString();
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Button OFF background
        /// </summary>
        public string OffBrush { get => _offBrush; set => _offBrush = value; }

        /// <summary>
        /// OFF event name
        /// </summary>
        public string OffState
        {
            // Reports "[none]" when there is no macros object or when its OFF event name is null.
            get { return TheeLivePanelBtnMacros?.SelectedOffEvent ?? "[none]"; }
            set
            {
                // The first real event name creates the macros object without raising
                // PropertyChanged, and "[none]" with no object changes nothing. Once an object
                // exists, every value, including "[none]", is stored and raises a notification.
                if (TheeLivePanelBtnMacros == null)
                {
                    if (value != "[none]")
                    {
                        TheeLivePanelBtnMacros = new LivePanelButtonMacros();
                        TheeLivePanelBtnMacros.SelectedOffEvent = value;
               
                    }
                }
                else
                {
                    TheeLivePanelBtnMacros.SelectedOffEvent = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// OFF event name is NONE. Used in import/export
        /// </summary>
        public bool IsMacroOffStateNone { get; set; }

        /// <summary>
        /// ON event name
        /// </summary>
        public string OnState
        {
            get { return TheeLivePanelBtnMacros?.SelectedOnEvent ?? "[none]"; }
            set
            {
                // Mirrors OffState. If OffState already created the object, this takes the branch
                // that stores the value and notifies.
                if (TheeLivePanelBtnMacros == null)
                {
                    if (value != "[none]")
                    {
                        TheeLivePanelBtnMacros = new LivePanelButtonMacros();
                        TheeLivePanelBtnMacros.SelectedOnEvent = value;
                    }
                }
                else
                {
                    TheeLivePanelBtnMacros.SelectedOnEvent = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// ON event name is NONE. Used in import/export
        /// </summary>
        public bool IsMaacroOnStateNone { get; set; }

        /// <summary>
        /// Column and Row Span
        /// </summary>
        public string ColumnSpan { get => _columnSpan; set { _columnSpan = value; OnPropertyChanged(); } }

        /// <summary>
        /// Recomputed from ColumnSpan on every read. With no setter, XmlSerializer leaves it out of
        /// the XML.
        /// </summary>
        public int ColumnSpanInt => ColumnSpan.ExtractNumbersAsInt();

        public string RowSpan { get => _rowSpan; set { _rowSpan = value; OnPropertyChanged(); } }

        public int RowSpanInt => RowSpan.ExtractNumbersAsInt();

        /// <summary>
        /// A plain flag that raises no notification; LivePanelData.ResetMatrixIsAlreadySpanning
        /// clears it on all entries.
        /// </summary>
        public bool IsAlreadySpanning { get; set; }

        /// <summary>
        /// Reset ColumnSpan, RowSpan back to 1
        /// </summary>
        public void ResetColRowSpan()
        {
            // Writes the fields directly and bypasses the setters, so no PropertyChanged is raised
            // and DataChanged is not set; bound views do not refresh from this call alone.
            _columnSpan = "Width:  1";
            _rowSpan = "Height:  1";
        }

        /// <summary>
        /// The image paths are serialized, and Init3 turns them into BitmapImage objects, which
        /// requires absolute URIs.
        /// </summary>
        public string ImageONSourcePath { get => _imageONSourcePath; set { _imageONSourcePath = value; OnPropertyChanged(); } }

        [XmlIgnore]
        public ImageSource ImageONSource { get => _imageONSource; set { _imageONSource = value; OnPropertyChanged(); } }

        public string ImageOFFSourcePath { get => _imageOFFSourcePath; set { _imageOFFSourcePath = value; OnPropertyChanged(); } }

        [XmlIgnore]
        public ImageSource ImageOFFSource { get => _imageOFFSource; set { _imageOFFSource = value; OnPropertyChanged(); } }

        [XmlIgnore]
        public Brush TextONColour
        {
            // With no brush set, every read parses the string into a new SolidColorBrush, and an
            // unparsable string makes the getter throw.
            get => _textOnColour == null ? (SolidColorBrush)new BrushConverter().ConvertFromString(_textOnColourString) : _textOnColour;
            set
            {
                // A null value clears the brush, so the getter falls back to parsing the string,
                // which is left as it was.
                _textOnColour = value; // no need to check for null since XmlIgnore will be use to ignore this property in serialization.
                if (value != null)
                {
                    TextONColourString = value.ToString();
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// This setter raises no notification, and once a brush is stored the getter ignores this
        /// string.
        /// </summary>
        public string TextONColourString { get => _textOnColourString; set => _textOnColourString = value; }

        [XmlIgnore]
        public Brush TextOFFColour
        {
            get => _textOffColour == null ? (SolidColorBrush)new BrushConverter().ConvertFromString(_textOffColourString) : _textOffColour;
            set
            {
                _textOffColour = value; // no need to check for null since XmlIgnore will be use to ignore this property in serialization.
                if (value != null)
                {
                    TextOFFColourString = value.ToString();
                    OnPropertyChanged();
                }
            }
        }

        public string TextOFFColourString { get => _textOffColourString; set => _textOffColourString = value; }

        public FontWeight ONFontWeight
        {
            get => _onFontWeight;

            set
            { 
                // The string's own setter notifies first and this setter notifies again, so one
                // change raises two PropertyChanged events.
                _onFontWeight = value; 
                ONFontWeightString = value.ToString(); 
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Setting only the string does not update ONFontWeight; Init3 maps the string back when it
        /// runs.
        /// </summary>
        public string ONFontWeightString { get => _onFontWeightString; set { _onFontWeightString = value; OnPropertyChanged(); } }

        public FontWeight OFFFontWeight
        {
            get => _offFontWeight;
            set
            { 
                _offFontWeight = value; 
                OFFFontWeightString = value.ToString(); 
                OnPropertyChanged();
            }
        }

        public string OFFFontWeightString { get => _offFontWeightString; set { _offFontWeightString = value; OnPropertyChanged(); } }

        public FontStyle ONTextStyle
        {
            get => _onTextStyle;
            set
            { 
                _onTextStyle = value; 
                ONTextStyleString = value.ToString();
                OnPropertyChanged();
            }
        }

        public string ONTextStyleString { get => _onTextStyleString; set { _onTextStyleString = value; OnPropertyChanged(); } }

        public FontStyle OFFTextStyle
        {
            get => _offTextStyle;
            set
            { 
                _offTextStyle = value; 
                OFFTextStyleString = value.ToString();
                OnPropertyChanged();
            }
        }

        public string OFFTextStyleString { get => _offTextStyleString; set { _offTextStyleString = value; OnPropertyChanged(); } }

        /// <summary>
        /// Also rewrites ONTextUnderlineString: null clears it, and any collection stores its
        /// ToString form, which Init3 checks only for emptiness.
        /// </summary>
        [XmlIgnore]
        public TextDecorationCollection ONTextUnderline { get => _onTextUnderline; set { _onTextUnderline = value; ONTextUnderlineString = value == null ? null : value.ToString(); OnPropertyChanged(); } }


        public string ONTextUnderlineString { get => _onTextUnderlineString; set { _onTextUnderlineString = value; OnPropertyChanged(); } }

        [XmlIgnore]
        public TextDecorationCollection OFFTextUnderline { get => _offTextUnderline; set { _offTextUnderline = value; OFFTextUnderlineString = value == null ? null : value.ToString(); OnPropertyChanged(); } }

        public string OFFTextUnderlineString { get => _offTextUnderlineString; set { _offTextUnderlineString = value; OnPropertyChanged(); } }

        /// <summary>
        /// Not serialized and not touched by Init3, so after loading it keeps the collection
        /// created in the constructor.
        /// </summary>
        [XmlIgnore]
        public TextDecorationCollection TextUnderline { get; set; }

        /// <summary>
        /// The string is stored as set; ONHorizontalText is not updated until Init3 runs.
        /// </summary>
        public string ONTextHorizontal { get => _onTextHorizontal; set { _onTextHorizontal = value; OnPropertyChanged(); } }

        [XmlIgnore]
        public HorizontalAlignment ONHorizontalText
        {
            get => _onHorizontalText;
            set
            { 
                _onHorizontalText = value; 
                // Enum ToString gives the member name (Center becomes "Center"), which is exactly
                // the text Init3 compares against.
                ONTextHorizontal = value.ToString(); 
                OnPropertyChanged();
            }
        }

        public string OFFTextHorizontal { get => _offTextHorizontal; set { _offTextHorizontal = value; OnPropertyChanged(); } }

        [XmlIgnore]
        public HorizontalAlignment OFFHorizontalText
        {
            get => _offHorizontalText;
            set
            {
                _offHorizontalText = value; 
                OFFTextHorizontal = value.ToString(); 
                OnPropertyChanged();
            }
        }

        public double ONTextSize { get => _onTextSize; set { _onTextSize = value; OnPropertyChanged(); } }

        public double OFFTextSize { get => _offTextSize; set { _offTextSize = value; OnPropertyChanged(); } }

        public string ONTextVertical { get => _onTextVertical; set { _onTextVertical = value; OnPropertyChanged(); } }
        [XmlIgnore]
        public VerticalAlignment ONVerticalText
        {
            get => _onVerticalText;
            set
            { 
                _onVerticalText = value; 
                ONTextVertical = value.ToString(); 
                OnPropertyChanged();
            }
        }

        public string OFFTextVertical { get => _offTextVertical; set { _offTextVertical = value; OnPropertyChanged(); } }
        [XmlIgnore]
        public VerticalAlignment OFFVerticalText
        {
            get => _offVerticalText;
            set
            {
                _offVerticalText = value; 
                OFFTextVertical = value.ToString(); 
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// own macros object
        /// </summary>
        public LivePanelButtonMacros TheeLivePanelBtnMacros { get; set; }

        #endregion Member Properties

        #region EventHandlers

        /// <summary>
        /// Property value updated event handler
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion EventHandlers

        #region BindableNotifyPropertyChanged

        /// <summary>
        /// Current checked state of the button for this macro
        /// </summary>
        [XmlIgnore]
        public bool CurrentCheckedState { get; set; }

        /// <summary>
        /// Trigger macro ON event
        /// </summary>
        public void TriggerMacroOn()
        {
            // The state changes before the call. If TheeLivePanelBtnMacros is null, which is the
            // case until a non-"[none]" event name is set or a macros object is assigned, the call
            // throws after the state has already changed.
            CurrentCheckedState = true;
            TheeLivePanelBtnMacros.TriggerOnEvent();
        }

        /// <summary>
        /// Trigger macro OFF event
        /// </summary>
        public void TriggerMacroOff()
        {
            // Same order as TriggerMacroOn: CurrentCheckedState is false before the OFF call, even
            // if that call throws.
            CurrentCheckedState = false;
            TheeLivePanelBtnMacros.TriggerOffEvent();
        }

        /// <summary>
        /// on property changed
        /// </summary>
        /// <param name="propertyName"></param>
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            // Same gating as LivePanelData. Because Constructing starts true, new entries,
            // including those created by Init and ResetPreset, raise nothing until their owner
            // clears it.
            if (DeserializingData || Constructing)
            {
                return;
            }

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            // This flag is per entry; LivePanelData.SaveToSession checks only its own DataChanged,
            // not these.
            DataChanged = true;
        }
        #endregion BindableNotifyPropertyChanged

        /// <summary>
        /// Set to true when de-serializing the class data
        /// </summary>
        public bool DeserializingData { get; set; }

        /// <summary>
        /// Indicates data has been changed, and should be saved to session
        /// </summary>
        public bool DataChanged { get; set; }
    }
}
