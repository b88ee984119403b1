/*
 * Round-trips a version string through the shared settings: testWrite stores "1.2.3" under the
 * version key and flushes it, and testRead prints whatever is stored there.
 */
using System;
using Foundation;

namespace PhotoEraser.Mac
{
    public class PERSettingsTest
    {
        public static string VERSION_KEY = "version";

        public void testRead()
        {
            string version = PERSettings.SharedInstance.StringForKey(VERSION_KEY);

            Console.WriteLine("Version = {0}", version);
        }

        public void testWrite()
        {
            string version = "1.2.3";

            PERSettings.SharedInstance.SetString(version,VERSION_KEY);
            PERSettings.SharedInstance.Synchronize();
        }
    }
}
