/*
 * Defines a base exception type for the package library and a derived exception whose
 * parameterless constructor always supplies a fixed message about older-version packages.
 */
using System;

namespace Zallelor.EPrime.EStudio.Packages
{
    public class ZallelorException : System.Exception
    {
        public ZallelorException() : base()
        {
        }
        
        public ZallelorException(string message) : base(message)
        {
        }
    }

    public class LegacyPackageException : ZallelorException
    {
        public LegacyPackageException()
        : base("The package is from an older version of E-Prime")
        {
        }
    }
}
