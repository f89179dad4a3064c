/*
 * Carries the application's version, release date and a map of feature names to on/off flags.
 */
using System;
using System.Collections.Generic;

namespace DALREREL.TORNEVEL.Admin.Dtos
{
    public class ApplicationInfoDto
    {
        public string Version { get; set; }

        public DateTime ReleaseDate { get; set; }

        public Dictionary<string, bool> Features { get; set; }
    }
}
