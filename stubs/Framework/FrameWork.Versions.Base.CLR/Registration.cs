// Stand-in for the framework's product registration object (outside code). It starts unregistered; a
// registration needs a serial and days granted by the online subscription check, which always refuses.
using System;

namespace FrameWork.Versions.Base.CLR
{
    public class Registration
    {
        private static Registration s_registration;

        private readonly ProductCategory _category;
        private string _serial = string.Empty;
        private int _daysLeft;

        private Registration(ProductCategory category)
        {
            _category = category;
        }

        public static void InitRegistrationObject(ProductCategory category)
        {
            if (s_registration == null || s_registration._category != category)
                s_registration = new Registration(category);
        }

        public static Registration GetRegistrationObject()
        {
            return s_registration;
        }

        public ProductCategory ProductCategory() { return _category; }

        /// <summary>The product the settings name (as Access.ProductType()).</summary>
        public ProductType ProductType() { return FrameWork.Versions.CLR.Access.ProductType(); }

        public string SerialNumber() { return _serial; }

        public bool SetSerialNumber(string serial)
        {
            if (string.IsNullOrEmpty(serial))
                return false;
            _serial = serial;
            return true;
        }

        public void SetRegistrationTimeout(int days) { _daysLeft = days; }

        public bool IsRegistered() { return !string.IsNullOrEmpty(_serial) && _daysLeft > 0; }

        public void NukeRegistration()
        {
            _serial = string.Empty;
            _daysLeft = 0;
        }

        public string HardwareId() { return Environment.MachineName; }

        public bool IsAvTestMode() { return false; }

        /// <summary>The hardware id as a number: an FNV-1a hash of HardwareId().</summary>
        public uint HardwareIdDword()
        {
            uint hash = 2166136261;
            foreach (char c in HardwareId().ToUpperInvariant())
                hash = (hash ^ c) * 16777619;
            return hash;
        }
    }
}
