/*
 * Holds one database entry's name, license package type and version as plain public fields.
 */
using System;

namespace ZendeLia
{
    public class DatabaseItem
    {
        public DatabaseItem()
        { }

        public string Name;
        public LicenseType PackageType;
        public string Version;
    }
}
