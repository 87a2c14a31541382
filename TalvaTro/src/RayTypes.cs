
/*
 * Holds shared numeric constants and a table that maps icon codes to image file names. Every
 * member is a public static field without readonly, so any code can reassign it at run time and
 * all readers see the change.
 */
namespace TalvaTro
{
    public static class RayTypes
    {
        /// <summary>
        /// Ten million, the same factor written as 10.000.000 in the coordinate field comments of
        /// CWaypointStruct.
        /// </summary>
        public static double OneDegreeInt = 10000000.0;

        /// <summary>
        /// MinTemperature and MaxTemperature span -10 to 50, a width of 60.
        /// </summary>
        public static double MinTemperature = -10.0;

        public static double MaxTemperature = 50.0;

        /// <summary>
        /// Equals the 273.0 offset written in the temperature field comments of CWaypointStruct.
        /// </summary>
        public static double BaseTemperature = 273.0;

        /// <summary>
        /// Equals the 10.000 figure written in the depth field comment of CWaypointStruct.
        /// </summary>
        public static double MaxDepth = 10000.0;

        public static int RayStartDate = 25569;

        public static int CyvarioIconCountC140W = 36;

        /// <summary>
        /// Holds 57 entries in ascending Code order from 0 to 56, so the element at index n has
        /// Code n and a lookup can index the array directly; codes 57 to 255 have no entry. The
        /// array reference and its elements can both be replaced at run time.
        /// </summary>
        public static
            TCyvarioIconInfo[]
                CyvarioIcons = { 
						new TCyvarioIconInfo()
						{ Code = 0, FileName = "s0_0.png" },
						new TCyvarioIconInfo()
						{ Code = 1, FileName = "s1__ds_amber_a.png" }, 
						new TCyvarioIconInfo()
						{ Code = 2, FileName = "s1_1.png" }, 
						new TCyvarioIconInfo()
						{ Code = 3, FileName = "s1_2.png" }, 
						new TCyvarioIconInfo()
						{ Code = 4, FileName = "s1_3.png" }, 
						new TCyvarioIconInfo()
						{ Code = 5, FileName = "s1_4.png" }, 
						new TCyvarioIconInfo()
						{ Code = 6, FileName = "s1_5.png" }, 
						new TCyvarioIconInfo()
						{ Code = 7, FileName = "s1_6.png" }, 
						new TCyvarioIconInfo()
						{ Code = 8, FileName = "s1_7.png" }, 
						new TCyvarioIconInfo()
						{ Code = 9, FileName = "s1_8.png" }, 
						new TCyvarioIconInfo()
						{ Code = 10, FileName = "s1_8a.png" }, 
						new TCyvarioIconInfo()
						{ Code = 11, FileName = "s2_0.png" }, 
						new TCyvarioIconInfo()
						{ Code = 12, FileName = "s2_1.png" }, 
						new TCyvarioIconInfo()
						{ Code = 13, FileName = "s2_1a.png" }, 
						new TCyvarioIconInfo()
						{ Code = 14, FileName = "s2_2.png" }, 
						new TCyvarioIconInfo()
						{ Code = 15, FileName = "s2_3.png" }, 
						new TCyvarioIconInfo()
						{ Code = 16, FileName = "s2_3a.png" }, 
						new TCyvarioIconInfo()
						{ Code = 17, FileName = "s2_4.png" }, 
						new TCyvarioIconInfo()
						{ Code = 18, FileName = "s2_5.png" }, 
						new TCyvarioIconInfo()
						{ Code = 19, FileName = "s2_5a.png" }, 
						new TCyvarioIconInfo()
						{ Code = 20, FileName = "s2_6.png" }, 
						new TCyvarioIconInfo()
						{ Code = 21, FileName = "s2_7.png" }, 
						new TCyvarioIconInfo()
						{ Code = 22, FileName = "s2_7a.png" }, 
						new TCyvarioIconInfo()
						{ Code = 23, FileName = "s2_8.png" }, 
						new TCyvarioIconInfo()
						{ Code = 24, FileName = "s2_9.png" }, 
						new TCyvarioIconInfo()
						{ Code = 25, FileName = "s2_9a.png" }, 
						new TCyvarioIconInfo()
						{ Code = 26, FileName = "s2_10.png" }, 
						new TCyvarioIconInfo()
						{ Code = 27, FileName = "s2_11.png" }, 
						new TCyvarioIconInfo()
						{ Code = 28, FileName = "s2_11a.png" }, 
						new TCyvarioIconInfo()
						{ Code = 29, FileName = "s2_12.png" }, 
						new TCyvarioIconInfo()
						{ Code = 30, FileName = "s2_13.png" }, 
						new TCyvarioIconInfo()
						{ Code = 31, FileName = "s2_13a.png" }, 
						new TCyvarioIconInfo()
						{ Code = 32, FileName = "s2_14.png" }, 
						new TCyvarioIconInfo()
						{ Code = 33, FileName = "s2_15.png" }, 
						new TCyvarioIconInfo()
						{ Code = 34, FileName = "s2_15a.png" }, 
						new TCyvarioIconInfo()
						{ Code = 35, FileName = "s2_16.png" }, 
						new TCyvarioIconInfo()
						{ Code = 36, FileName = "s2_17.png" }, 
						new TCyvarioIconInfo()
						{ Code = 37, FileName = "s2_17a.png" }, 
						new TCyvarioIconInfo()
						{ Code = 38, FileName = "s2_18.png" }, 
						new TCyvarioIconInfo()
						{ Code = 39, FileName = "s2_19.png" }, 
						new TCyvarioIconInfo()
						{ Code = 40, FileName = "s2_19a.png" }, 
						new TCyvarioIconInfo()
						{ Code = 41, FileName = "s2_20.png" }, 
						new TCyvarioIconInfo()
						{ Code = 42, FileName = "s2_21.png" }, 
						new TCyvarioIconInfo()
						{ Code = 43, FileName = "s2_21a.png" }, 
						new TCyvarioIconInfo()
						{ Code = 44, FileName = "s2_22.png" }, 
						new TCyvarioIconInfo()
						{ Code = 45, FileName = "s2_23.png" }, 
						new TCyvarioIconInfo()
						{ Code = 46, FileName = "s2_23a.png" }, 
						new TCyvarioIconInfo()
						{ Code = 47, FileName = "s2_24.png" }, 
						new TCyvarioIconInfo()
						{ Code = 48, FileName = "s2_25.png" }, 
						new TCyvarioIconInfo()
						{ Code = 49, FileName = "s2_25a.png" }, 
						new TCyvarioIconInfo()
						{ Code = 50, FileName = "s2_26.png" }, 
						new TCyvarioIconInfo()
						{ Code = 51, FileName = "s2_27.png" }, 
						new TCyvarioIconInfo()
						{ Code = 52, FileName = "s2_27a.png" }, 
						new TCyvarioIconInfo()
						{ Code = 53, FileName = "s2_28.png" }, 
						new TCyvarioIconInfo()
						{ Code = 54, FileName = "s2_29.png" }, 
						new TCyvarioIconInfo()
						{ Code = 55, FileName = "s2_29a.png" }, 
						new TCyvarioIconInfo()
						{ Code = 56, FileName = "s2_30.png" }};

        /// <summary>
        /// Value type: reading an element from CyvarioIcons yields a copy, so changing that copy
        /// leaves the table unchanged, while assigning to a field through the array index, as in
        /// CyvarioIcons[i].FileName, edits the table in place.
        /// </summary>
        public struct TCyvarioIconInfo
        {
            /// <summary>
            /// A byte, so codes can range from 0 to 255.
            /// </summary>
            public byte Code;

            public string FileName;
        }
    }
}
