using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Xml;
using System.Xml.Linq;
using System.Diagnostics;

using mivaVel.Table;

namespace mivaVel.ContentConverter
{
    /// <summary>
    /// Class for performing conversion of application content
    /// to the next version.
    /// </summary>
    public static class ContentConverter
    {
        /// <summary>
        /// Name of config xml file. (must end with extension)
        /// </summary>
        private const string CONFIG_XML = "config.xml";

        /// <summary>
        /// Root element within config xml file.
        /// </summary>
        private const string TABLE_APPLICATION = "TableApplication";

        /// <summary>
        /// Content version attribute.
        /// </summary>
        private const string VERSION = "version";
        
        #region Methods

        /// <summary>
        /// Converter function used to start conversion chain.
        /// </summary>
        /// <param name="converters">A list of converters to be run.</param>
        /// <returns>True: lastest version, False: conversion error.</returns>
        public static bool Convert(List<IConverter> converters)
        {
            // Find Content directory
            string directory = TableManager.ContentDirectory + Application.Current.ToString().Substring(0,
                Application.Current.ToString().LastIndexOf('.')) + "\\";

            // Convert from there...
            return Convert(converters, directory);
        }

        /// <summary>
        /// Converter function used to start conversion chain.
        /// </summary>
        /// <param name="converters">A list of converters to be run.</param>
        /// <param name="dir">The directory where content is being run from.</param>
        /// <returns>True: lastest version, False: conversion error.</returns>
        public static bool Convert(List<IConverter> converters, string dir)
        {
            // Read version number from config xml file (within dir)
            string ver = GetVersion(dir);
            
            // Attempt to convert...
            return Run(converters, 0, dir, ver);
        }

        /// <summary>
        /// Tests each converter (beginning at a given index) and calls
        /// their Deserialize/Serialize methods if they match the specified
        /// version.
        /// </summary>
        /// <param name="converters">A list of converters to be run.</param>
        /// <param name="index">The index within the list of converters to start running from.</param>
        /// <param name="dir">The directory where content is being run from.</param>
        /// <param name="ver">The version of the content being (potentially) converted.</param>
        /// <returns>True: success (or same version), False: conversion failure</returns>
        private static bool Run(List<IConverter> converters, int index, 
            string dir, string ver)
        {
            // Invalid index, just fail...
            if (index >= converters.Count) return false;

            // Check version - if it doesn't match...
            if (true != converters[index].CheckVersion(dir, ver))
            {
                // Run next converter, if it failed there, just fail...
                if (true != Run(converters, index + 1, dir, ver)) 
                    return false;
            }

            // Deserialize, quit if failed...
            if (true != converters[index].Deserialize(dir))
                return false;

            // Serialize, quit if failed...
            if (true != converters[index].Serialize(dir))
                return false;

            // All conversions passed
            return true;
        }

        /// <summary>
        /// Reads the content version out of the main content xml file.
        /// </summary>
        /// <param name="dir">The content directory to search.</param>
        /// <returns>The version of the content as a string (or null if error).</returns>
        private static string GetVersion(string dir)
        {
            // Version to return...
            string ver = null;

            // Try to read version from specified content...
            try
            {
                // Load config xml file...
                XDocument config;
                // DTDs are ignored and no external resources are resolved while loading the
                // config.
                XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
                using (FileStream stream = File.OpenRead(dir + CONFIG_XML))
                using (XmlReader reader = XmlReader.Create(stream, settings))
                {
                    config = XDocument.Load(reader);
                }

                // This file contains a single element with a single version attribute...
                // (all others are ignored)
                XElement xTableApplication = config.Element(TABLE_APPLICATION);
                // A missing root element or version attribute leaves the version null, as does any
                // load failure below. Null is still passed on to the converters.
                if (null != xTableApplication)
                {
                    XAttribute xVersion = xTableApplication.Attribute(VERSION);
                    if (null != xVersion)
                    {
                        ver = xVersion.Value;
                    }
                }
            }
            catch (Exception Ex)
            {
                // Every failure is swallowed here; callers only see the null version.
                Debug.WriteLine(Ex.Message);
            }

            // Return value...
            return ver;
        }
        #endregion
    }
}
