using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;

using Framework.UI.Commands;
using Framework.UI.Localization;
using Components.UI.RemoteStreaming.ViewModels;
using Components.UI.RemoteStreaming.Items;
using Components.UI.Config;
using Components.UI.VideoControls;
using FrameWork.Versions.CLR;
using FrameWork.Versions.Base.CLR;

namespace Components.UI.RemoteStreaming.Plugins
{
  /// <summary>
  /// Represents the local recorder plug-in implementation.
  /// </summary>
  public sealed class RecordFile : Plugin
  {
    public override string Name
    {
      get
      {
        return "File Capture";
      }
    }

    public override bool IsTCDefault
    {
      get
      {
        return true;
      }
    }

    public override string UsernameLabel => "File Name";

    public override string PasswordLabel => "Destination";

    public override bool IsRecorder => true;

    public override bool AllowMultiChannelSelections
    {
      get
      {
        return false;
      }
    }

    public override Guid Identifier
    {
      get
      {
        // A new Guid is built on every call, but from the same constant string, so every call
        // returns an equal value.
        return new Guid("88C0F39B-8069-415C-AE0F-D8C889E46F5D");
      }
    }

    /// <summary>
    /// Provides the collection of <see cref="SelectableItem" /> objects associated with the plug-in.
    /// </summary>
    public override ObservableCollection<SelectableItem> SelectableItemCollection { get; protected set; }

    /// <summary>
    /// Label for the preset's Option flag. When that flag is true, GenerateBroadcastUrl ignores
    /// RecordPath and records into _default_path.
    /// </summary>
    public override string OptionName
    {
      get
      {
        return LocalizedString.GetStringResource("UseSessionClipsSlashCaptureFolder");
      }
    }

    /// <summary>
    /// Fallback folder used when the preset has no RecordPath or its Option is set. It stays null
    /// if the constructor's try block throws before assigning it.
    /// </summary>
    private readonly string _default_path;
    /// <summary>
    /// Resolves the %-delimited data-link keys in file names into their final text.
    /// </summary>
    private readonly DataLinkDataProvider _dtp;
    public RecordFile()
    {
      // Every exception here is swallowed, so any field not reached before the throw stays null,
      // the item collection included.
      try
      {
        _dtp = new DataLinkDataProvider();

        this.SelectableItemCollection = new ObservableCollection<SelectableItem>();

        // Get the default path information
        if (Access.ProductType() == ProductType.V)
        {
          // For one product type the default is a fixed subfolder of the user's Videos folder;
          // GetFullPath normalizes it.
          _default_path = Path.GetFullPath(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyVideos), "StudioVision"));
        }
        else
        {
          _default_path = DirectoryProperties.GetSavedStreamsDirectory();
        }
      }
      catch { }
    }

    public override string GenerateBroadcastUrl(StreamConnectionPreset preset)
    {
      // A null preset gives an empty string, not a URL or the error marker.
      if (preset == null) 
      {
        return string.Empty;
      }

      string extension = "mp4";
      // Without a preset name the file becomes "VideoFile_" plus DateTime.ToFileTime, the count of
      // 100-ns ticks since 1601 UTC.
      string newFilename = !string.IsNullOrEmpty(preset.FileName) ? preset.FileName : $"VideoFile_{DateTime.Now.ToFileTime().ToString()}";
      // Because || binds tighter than ?:, the default folder wins when RecordPath is empty or when
      // Option is true, even if a RecordPath is set.
      string destination = string.IsNullOrEmpty(preset.RecordPath) || preset.Option ? _default_path : preset.RecordPath;
      // This timestamp path is what the method returns if an exception inside the try block is
      // swallowed before unformattedPath is reassigned.
      string unformattedPath = Path.GetFullPath($"{destination}/{$"VideoFile_{DateTime.Now.ToFileTime().ToString()}"}.{extension}");
      try
      {
        try
        {
          // The folder must exist before the existence checks and the recording itself.
          if (!Directory.Exists(destination))
          {
            Directory.CreateDirectory(destination);
          }
        }
        catch
        {
          NotificationSystem.Instance.AddMessage("Unable to create a directory for the given path",
            PriorityLevel.High);
          // "#ERROR#" is returned in place of a URL, after a high-priority notification is posted.
          return "#ERROR#";
        }

        //if we have any instances of %, for valid key pair values - Showname, machine name, timecode, date, settime datalink.
        if (ContainsDataLinkKey(newFilename))
        {
          var newDataLinkFilename = _dtp.GetFinalString(newFilename);

          //If the output filename is an illegal filename, remove any illegal chars.
          if (!IsValidFilePath(destination, newDataLinkFilename))
          {
            // Only reached when the expanded name fails validation; each character in InvalidChars
            // becomes '-', so "Show:1" becomes "Show-1".
            foreach (char c in InvalidChars)
            {
              newDataLinkFilename = newDataLinkFilename.Replace(c, '-');
            }
          }
          newFilename = newDataLinkFilename;
          unformattedPath = IncrementFilename(destination, newFilename, extension);
        }
        else if (IsValidFilePath(destination, newFilename)) //if there are no illegal chars, use the given filename.
        {
          unformattedPath = IncrementFilename(destination, newFilename, extension);
        }
        else
        {
          // A name without data-link keys that fails validation is rejected rather than sanitized.
          return "#ERROR#";
        }
      }
      catch { }

      // When the final path is not an absolute URI, the span between the outer '%' signs is cut
      // from the name and the path is rebuilt without the collision check.
      if (!Uri.TryCreate(unformattedPath, UriKind.Absolute, out _))
      {
        newFilename = CleanupFilename(newFilename);

        return @"file://" + Path.GetFullPath($"{destination}/{newFilename}.{extension}");
      }

      return @"file://" + unformattedPath;
    }

    /// <summary>
    /// True only for a nonzero, even number of '%' signs: "Cam_%date%" (two) is true, "50%" (one)
    /// is false and "a%b%c%d%" (four) is true.
    /// </summary>
    private bool ContainsDataLinkKey(string name)
    {
      var charCount = name.Where(chr => chr == '%').Count();

      if (charCount == 0 || charCount % 2 != 0)
      {
        return false;
      }

      return true;
    }

    private string CleanupFilename(string name)
    {
      // Everything from the first '%' to the last one is removed. For example, "ab %x%" becomes "ab".
      var firstIndex = name.IndexOf('%');
      var lastIndex = name.LastIndexOf('%');

      if (firstIndex < 0)
      {
        return name;
      }

      // With a single '%' the first and last indexes match, so only that character goes: "ab%c"
      // becomes "abc".
      var text = name.Remove(firstIndex, (lastIndex - firstIndex) + 1);
      return text.Trim();
    }

    /// <summary>
    /// The union of the invalid file-name and invalid path characters, with duplicates removed by
    /// Union.
    /// </summary>
    public static char[] InvalidChars = Path.GetInvalidFileNameChars().Union(Path.GetInvalidPathChars()).ToArray();

    /// <summary>
    /// True when the name is not blank, holds no invalid file-name character, and the first free
    /// "name (n).mp4" path in the folder forms an absolute URI. An empty recordPath falls back to
    /// _default_path, and any exception gives false.
    /// </summary>
    private bool IsValidFilePath(string recordPath, string filename)
    {
      if (string.IsNullOrEmpty(filename) || string.IsNullOrWhiteSpace(filename))
      {
        return false;
      }

      //Check for illegal filename
      if (filename.Where(item => Path.GetInvalidFileNameChars().Contains(item)).Count() > 0)
      {
        return false;
      }

      string extension = "mp4";
      string newFilename = !string.IsNullOrEmpty(filename) ? filename : $"VideoFile_{DateTime.Now.ToFileTime().ToString()}";
      string destination = string.IsNullOrEmpty(recordPath) ? _default_path : recordPath;
      int parenthesisCounter = 1;

      try
      {
        var fullPath = Path.GetFullPath($"{destination}/{newFilename}.{extension}");
        // If "clip.mp4" and "clip (1).mp4" exist, the loop stops at "clip (2).mp4".
        while (File.Exists(fullPath))
        {
          fullPath = Path.GetFullPath($"{destination}/{newFilename} ({parenthesisCounter++}).{extension}");
        }

        return Uri.TryCreate(fullPath, UriKind.Absolute, out _);
      }
      catch
      {
      }

      return false;
    }
    /// <summary>
    /// Returns the first full path, "name.ext" then "name (1).ext", "name (2).ext" and so on, that
    /// no existing file uses.
    /// </summary>
    private string IncrementFilename(string directory, string filename, string extension)
    {
      int counter = 1;
      var fullPath = Path.GetFullPath($"{directory}/{filename}.{extension}");
      while (File.Exists(fullPath))
      {
        fullPath = Path.GetFullPath($"{directory}/{filename} ({counter++}).{extension}");
      }

      return fullPath;
    }
  }
}
