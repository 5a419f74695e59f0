/*
 * Holds the settings of one scan job. ToString returns title, so list controls show the job by its
 * title.
 */
using System;

namespace AlnoLio
{
    public class Job
    {
        public string title { get; set; }
        public bool @default { get; set; }
        public bool duplex { get; set; }
        public int resolution { get; set; } = 200;
        public int acceptedimages { get; set; } = 25;
        /// <summary>
        /// Left unset, pixeltype is BW and releasefiletype is TIF, as each is its enum's first
        /// member.
        /// </summary>
        public PixelTypeEnum pixeltype { get; set; }
        public ReleaseFileTypeEnum releasefiletype { get; set; }
        public string scanstation { get; set; } = "Cymemex";
        /// <summary>
        /// Defaults to the user's Personal folder, resolved when the Job is constructed.
        /// </summary>
        public string imagedestinationfolder { get; set; } = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        public bool deleteblankpages { get; set; }
        public string prefix { get; set; }

        public enum PixelTypeEnum
        {
            BW, 
            GRAY,
            RGB
        }

        public enum ReleaseFileTypeEnum
        {
            TIF,
            PDF,
        }

        public override string ToString()
        {
            return this.title;
        }

    }
}
