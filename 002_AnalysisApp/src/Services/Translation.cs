/*
 * Looks up a UI string by key in the Translation resources for the current UI culture; an unknown
 * key gives null.
 */
using AnalysisApp.Properties;
using Microsoft.Win32;
using System;
using System.Reflection;
using System.Resources;

namespace AnalysisApp.Services
{
    public class Translation
    {

        static readonly ResourceManager LocRM = new ResourceManager("AnalysisApp.Services.Translation", typeof(Translation).Assembly);
        public static String T(string nazwa)
        {
            return LocRM.GetString(nazwa);
        }
    }
}
