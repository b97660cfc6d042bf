/*
 * Holds the program's version number as a compile-time constant.
 */
using System;


namespace FontProject
{
    public class Version
    {
        public const double ID = 1.0;

    }
}
