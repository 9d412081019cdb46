/*
 * Carries one person's location and demographic attributes as a protobuf-net contract whose fields
 * are tagged 1 to 6. Each property simply stores and returns its backing field with no checks, so
 * latitude, longitude and age accept any value and the strings are free text. The class is marked
 * Obsolete without the error flag, so code that still uses it compiles with only a warning.
 */
using ProtoBuf;

namespace TorneVik.Common
{
    [System.Obsolete]
    [ProtoContract]
    public class DemographicInfo
    {
        /// <summary>
        /// Nullable so that an unknown coordinate stays null instead of defaulting to 0, which
        /// would read as a real position.
        /// </summary>
        private double? _lat;

        [ProtoMember(1)]
        public double? Lat
        {
            get
            {
                return this._lat;
            }
            set
            {
                this._lat = value;
            }
        }

        private double? _lng;

        [ProtoMember(2)]
        public double? Lng
        {
            get
            {
                return this._lng;
            }
            set
            {
                this._lng = value;
            }
        }

        private string _gender;

        [ProtoMember(3)]
        public string Gender
        {
            get
            {
                return this._gender;
            }
            set
            {
                this._gender = value;
            }
        }

        private int? _age;

        [ProtoMember(4)]
        public int? Age
        {
            get
            {
                return this._age;
            }
            set
            {
                this._age = value;
            }
        }

        private string _ethnicity;

        [ProtoMember(5)]
        public string Ethnicity
        {
            get
            {
                return this._ethnicity;
            }
            set
            {
                this._ethnicity = value;
            }
        }

        private string _segment;

        [ProtoMember(6)]
        public string Segment
        {
            get
            {
                return this._segment;
            }
            set
            {
                this._segment = value;
            }
        }
    }
}
