/*
 * Holds one surface's settings, keyed by its MAC address: the enabled flag, memo, assigned channel
 * and surface ID, which PopulateRegistryKey writes to a registry key. It also keeps the hardware
 * channel read from the device. Equality and hashing use only the address, so two models with the
 * same MAC count as the same surface. Setting Channel or HwChannel raises PropertyChanged for
 * ChannelMatchesSurface, so bound views recompute whether the two agree.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.ComponentModel;

namespace Components.UI.SurfaceCommManager
{
    public class SurfaceModel : INotifyPropertyChanged
    {
        #region Properties

        #region Non Database Properties
        /// <summary>
        /// Display names for renamed IDs; any other ID falls back to the underscore replacement in
        /// SurfaceName.
        /// </summary>
        public static readonly Dictionary<string, string> SurfaceNameReplacementDict = new Dictionary<string, string>() { { "VMC1_JR", "2-Stripe" }, { "VMC1_4S", "4-Stripe" } };

        /// <summary>
        /// "VMC1_4S" gives "4-Stripe", and "TC1_L" gives "TC1 L".
        /// </summary>
        public string SurfaceName
        {
            get
            {
                string result = null;
                if (SurfaceNameReplacementDict.ContainsKey(this._SurfaceID))
                    result = SurfaceNameReplacementDict[this._SurfaceID];
                else
                    result = this._SurfaceID.Replace("_", " ");
                 return result;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public int HwChannel
        {
            get
            {
                return this._HwChannel;
            }
            // Announces ChannelMatchesSurface, which compares this value with Channel.
            set
            {
                this._HwChannel = value;
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new PropertyChangedEventArgs("ChannelMatchesSurface"));
            }
        }

        public string HwChannelStr
        {
            get
            {
                // Values below 1, including the default -1, give an empty string.
                return this.HwChannel < 1 ? "" : this.HwChannel.ToString();
            }
        }

        public string SurfaceNameAndCh
        {
            get
            {
                if (String.IsNullOrEmpty(this.HwChannelStr))
                    return this.SurfaceName;

                // E.g. "4-Stripe: 3"; with no channel the name alone is returned.
                return this.SurfaceName + ": " + this.HwChannelStr;
            }
        }

        public bool ChannelMatchesSurface
        {
            get
            {
                return this._HwChannel == this.Channel;
            }
        }
        #endregion Non Database Properties

        #region Database-Backed Properties
        bool _Enabled = false;
        public bool Enabled
        {
            get { return _Enabled; }
            set
            {
                _Enabled = value;
            }
        }

        string _Memo = String.Empty;
        public string Memo
        {
            get { return _Memo; }
            set
            {
                _Memo = value;
            }
        }

        int _Channel = 1;
        public int Channel
        {
            get { return _Channel; }
            set
            {
                _Channel = value;
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new PropertyChangedEventArgs("ChannelMatchesSurface"));
            }

        }

        /// <summary>
        /// Stays -1 until a channel read from the device is assigned.
        /// </summary>
        int _HwChannel = -1;

        public int ID
        {
            get { return _ID; }
        }

        /// <summary>
        /// Used until SurfaceID is set.
        /// </summary>
        public const string DefaultSurfaceID= "VMC1_4S";
        string _SurfaceID = DefaultSurfaceID;

        public string SurfaceID
        {
            get { return this._SurfaceID; }
            set { this._SurfaceID = value; }
        }

        /// <summary>
        /// The sole basis of Equals, GetHashCode and the MacAddress registry value.
        /// </summary>
        long _Address;

        int _ID;
        #endregion Database-Backed Properties

        #endregion

        #region Constructors
        /// <summary>
        /// Take an int64 network byte order mac address, and return a new surface model object.
        /// </summary>
        /// <param name="reversedAddress">The mac address in network byte order.</param>
        public SurfaceModel(long reversedAddress)
        {
            // On a little-endian machine, 0x0000A1B2C3D4E5F6 becomes "00-00-A1-B2-C3-D4-E5-F6";
            // Remove(0, 6) drops "00-00-", giving _Address 0xA1B2C3D4E5F6.
            byte[] reversedNetworkOrder = BitConverter.GetBytes(reversedAddress);
            Array.Reverse(reversedNetworkOrder);   // unreverse it for network order
            string preNetworkOrderMac = BitConverter.ToString(reversedNetworkOrder).Remove(0, 6);
            _Address = long.Parse(preNetworkOrderMac.Replace("-", ""), NumberStyles.HexNumber);
        }

        public SurfaceModel(long address, int id)
        {
            byte[] addrBytes = BitConverter.GetBytes(address);
            // The bytes are not reversed, so on a little-endian machine 0x0000A1B2C3D4E5F6 gives
            // "F6-E5-D4-C3-B2-A1"; Remove(17) keeps these six bytes, and _Address becomes
            // 0xF6E5D4C3B2A1.
            string macStr = BitConverter.ToString(addrBytes).Remove(17);
            _Address = long.Parse(macStr.Replace("-", ""), NumberStyles.HexNumber);
            _ID = id;
        }
        #endregion

        public RegistryKey PopulateRegistryKey(RegistryKey key)
        {
            // Five values are written, and ID and HwChannel are not stored. Enabled becomes DWORD
            // 1 or 0, while Memo gets the type SetValue infers from a string.
            key.SetValue("MacAddress", _Address, RegistryValueKind.QWord);
            key.SetValue("Enabled", _Enabled ? 1 : 0, RegistryValueKind.DWord);
            key.SetValue("SurfaceID", this.SurfaceID, RegistryValueKind.String);
            key.SetValue("Channel", _Channel, RegistryValueKind.DWord);
            key.SetValue("Memo", _Memo);

            return key;
        }

        // MAC address is key, it must be unique, and part of the class.
        public override bool Equals(object obj)
        {
            SurfaceModel sm = obj as SurfaceModel;
            // Null or any object that is not a SurfaceModel gives false.
            if (sm == null)
                return false;
            else
                return _Address == sm._Address;
        }

        public override int GetHashCode()
        {
            // Matches Equals, so models with the same address hash alike in dictionaries and sets.
            return _Address.GetHashCode();
        }
    }
}
