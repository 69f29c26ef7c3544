/*
 * Builds a color scale for one ColorTableName: a list of colors and a descending list of label
 * values, each picked by its own switch on the same name. The constructor stores the name and
 * calls LoadColorTable, which asks the static GetColorTable for a byte table with three columns
 * and wraps each row in a clsRGB. It then calls GetAbsoluteLabelValues, which returns the labels
 * and, for some names, sets sigFigs to 1 as a side effect. Row i of the colors is meant to sit
 * beside label i, and both lists start at their highest label at index 0. All state is set once in
 * the constructor and read through getters only. GetColorTable can also be called without an
 * instance and allocates a new table on every call.
 */
using System;

namespace Theta {
    /// <summary>
    /// Holds one finished color scale. The class has no setters and no method that changes state
    /// after the constructor runs, so moving to a different table name means building a new
    /// instance. The five fields below are all filled by that one constructor call, in the order
    /// the constructor gives.
    /// </summary>
    public class clsColorTable {
        /// <summary>
        /// The name handed to the constructor. Both LoadColorTable and GetAbsoluteLabelValues
        /// switch on this field, so the colors and the labels always come from the same name, even
        /// where the two switches group names differently.
        /// </summary>
        ColorTableName type;
        /// <summary>
        /// Set to true in the constructor, and no other code in this class writes it, so every
        /// instance built here reports true through Absolute.
        /// </summary>
        bool absolute;
        /// <summary>
        /// One clsRGB per row of the byte table for type, in the same row order. Its length is that
        /// table's row count: for example 11 for Fluorescein, 24 for Humphrey, 26 for Keratron, 31
        /// for each Oculus name, and 256 for the gray, Thermal and rainbow tables.
        /// </summary>
        clsRGB[] colors;
        /// <summary>
        /// Label values in descending order. The length comes from the label switch and not from
        /// colors. Names that reach the default label branch always get 17 values, while their
        /// color tables hold 11, 14 or 256 rows.
        /// </summary>
        double[] labelValues;
        /// <summary>
        /// Stays at the int default of 0 unless GetAbsoluteLabelValues sets it to 1. That happens
        /// for Keratron, Humphrey, OrbscanElevation, OrbscanPower and TMSAbsolute, which are the
        /// label lists that contain fractional values such as 38.5 or 51.4. Every list that leaves
        /// it at 0 holds whole numbers only.
        /// </summary>
        int sigFigs;

        #region Properties;

        /// <summary>
        /// Holds its final value only once the constructor has returned, because the constructor's
        /// call to GetAbsoluteLabelValues is the only place the field is written. The value is 0
        /// for whole-number label lists and 1 for lists with one decimal place.
        /// </summary>
        public int SigFigs {
            get { return sigFigs; }
        }

        /// <summary>
        /// Returns the stored array itself rather than a copy, since arrays are reference types. A
        /// caller that writes into the returned array changes the labels that every other reader of
        /// this instance sees.
        /// </summary>
        public double[] LabelValues {
            get { return labelValues; }
        }

        /// <summary>
        /// Gives back the name passed to the constructor. Nothing in the class reassigns it, so it
        /// always matches the name that chose both the colors and the labels.
        /// </summary>
        public ColorTableName Type {
            get { return type; }
        }

        /// <summary>
        /// True for every instance the constructor builds, because no code in this class writes the
        /// field after the constructor sets it.
        /// </summary>
        public bool Absolute {
            get { return absolute; }
        }

        /// <summary>
        /// Returns the same array reference as the field, so replacing an element through it
        /// changes this instance. The element order is the row order of GetColorTable for Type,
        /// with index 0 pairing with the first and highest label.
        /// </summary>
        public clsRGB[] Colors {
            get { return colors; }
        }

        #endregion

        #region Constructor;

        /// <summary>
        /// Accepts any ColorTableName without a check. A value that matches no case in either
        /// switch takes both default branches: it gets the 256-row reversed rainbow for colors and
        /// the 17 labels from 256 down to 0.
        /// </summary>
        public clsColorTable(ColorTableName name) {
            this.type = name;
            // The only write to absolute in the class. The labels built next come from
            // GetAbsoluteLabelValues whatever this flag holds.
            this.absolute = true;

            //Load the color table;

            LoadColorTable();
            // Runs after LoadColorTable, but the two calls share no data; each reads only type.
            // This call has one side effect: it sets sigFigs to 1 for the fractional label lists,
            // so SigFigs is only settled after this line.
            labelValues = GetAbsoluteLabelValues();
        }

        #endregion

        #region LoadColorTable;

        /// <summary>
        /// Turns the raw byte table for the current type into clsRGB objects. It reads the type
        /// field, so it can only run after the constructor has assigned that field, which the
        /// constructor does first.
        /// </summary>
        private void LoadColorTable() {
            // GetColorTable allocates a new array on every call. Two instances built with the same
            // name therefore never share the byte data read here.
            byte[,] tableArray = GetColorTable(type);
            // GetLength(0) is the row count. Every table GetColorTable builds has exactly 3
            // columns, so the column indexes 0, 1 and 2 used below always stay in range.
            int noColors = tableArray.GetLength(0);

            // Creates a new array of exactly noColors entries, so each loop pass below fills one
            // slot and no slot is left null.
            this.colors = new clsRGB[noColors];
            for (int i = 0; i < noColors; i++) {
                // Passes columns 0, 1 and 2 to clsRGB in that order. For Fluorescein only column 1
                // is ever written, so row 0 arrives as (0, 255, 0) and row 10 as (0, 0, 0).
                this.colors[i] = new clsRGB(tableArray[i, 0], tableArray[i, 1], tableArray[i, 2]);
            }
        }

        /// <summary>
        /// Chooses the scale labels for type, in descending order, and sets sigFigs to 1 for the
        /// lists with one decimal place. It returns a new array on each call, and its length is set
        /// per case here, not taken from the color table for the same name.
        /// </summary>
        private double[] GetAbsoluteLabelValues() {
            double[] ltmplabelValues;
            // The case groups here differ from those in GetColorTable. The five Oculus names share
            // one label list but each has its own color table. TMSNormalized, KeratronShort,
            // Gray256, InverseGray256, GrayRedStaturation and Thermal have no case here, so they
            // fall to the default labels.
            switch (this.type) {
                case ColorTableName.Fluorescein: //Fluorescein;
                    // Eleven slots, the same count as the eleven Fluorescein color rows, so every
                    // color has a label.
                    ltmplabelValues = new double[11];
                    for (int i = 0; i < ltmplabelValues.Length; i++) {
                        // Counts down from 100 in steps of 10: i = 0 gives 100, i = 4 gives 60 and
                        // i = 10 gives 0. The whole-number list leaves sigFigs at 0.
                        ltmplabelValues[i] = 100 - i * 10;
                    }                    
                    break;                
                // All five Oculus names land on one shared list of 31 values. Each of their five
                // color tables also has 31 rows, so index i pairs color row i with the same label
                // for every Oculus name.
                case ColorTableName.OculusCurvat:
                case ColorTableName.OculusElevation:
                case ColorTableName.OculusKlyce:
                case ColorTableName.OculusTMS:
                case ColorTableName.Oculus:
                    // The spacing is uneven. It falls in steps of 5 from 90 to 50, then takes 48
                    // and 46, then steps of 1 from 45 to 30, then steps of 5 down to 10. For
                    // example, index 9 is 48, index 12 is 44 and index 26 is 30.
                    ltmplabelValues = new double[] { 90, 85, 80, 75, 70, 65, 60, 55, 50, 48, 46, 45, 44, 43, 42, 41, 40, 39, 38, 37, 36, 35, 34, 33, 32, 31, 30, 25, 20, 15, 10 };
                    break;
                case ColorTableName.Keratron: //Keratron;
                    // 26 values, matching the 26 rows of the Keratron color table. They fall in
                    // steps of 5 from 100.5 to 55.5, then take 51.4, then steps of 1.5 from 49
                    // down to 37, then 33.9, then steps of 5 from 29 to 9.
                    ltmplabelValues = new double[]{ 100.5, 95.5, 90.5, 85.5, 80.5, 75.5, 70.5, 65.5, 60.5, 55.5, 51.4, 49, 47.5, 46, 44.5, 
                        43, 41.5, 40, 38.5, 37, 33.9, 29, 24, 19, 14, 9 };
                    // Set here because this list carries one decimal place. Names whose lists hold
                    // only whole numbers never set sigFigs, so they keep 0.
                    this.sigFigs = 1;
                    break;
                case ColorTableName.Humphrey: //Humphrey;
                    // 24 values, one for each Humphrey color row, falling in steps of 0.5. Index k
                    // holds 50 - 0.5k, so index 1 is 49.5 and index 23 is 38.5.
                    ltmplabelValues = new double[] { 50, 49.5, 49, 48.5, 48, 47.5, 47, 46.5, 46, 45.5, 45, 44.5, 44, 43.5, 43, 42.5, 42, 41.5, 41, 40.5, 40, 39.5, 39, 38.5 };
                    this.sigFigs = 1;
                    break;
                case ColorTableName.OrbscanElevation: //Orbscan Elevation;
                    // 35 values from 58.5 down to 24.5 in steps of 1, one for each of the 35
                    // OrbscanElevation color rows. Index k holds 58.5 - k, so index 10 is 48.5 and
                    // index 34 is 24.5.
                    ltmplabelValues = new double[]{ 58.5, 57.5, 56.5, 55.5, 54.5, 53.5, 52.5, 51.5, 50.5, 49.5, 48.5, 47.5, 46.5,
                        45.5, 44.5, 43.5, 42.5, 41.5, 40.5, 39.5, 38.5, 37.5, 36.5, 35.5, 34.5, 33.5, 32.5, 31.5, 
                        30.5, 29.5, 28.5, 27.5, 26.5, 25.5, 24.5 };
                    this.sigFigs = 1;
                    break;
                case ColorTableName.OrbscanPower: //Orbscan Power;
                    // Holds the same values as the OrbscanElevation list but is built as its own
                    // array, so instances of the two names never share label storage. The
                    // OrbscanPower color table also has 35 rows.
                    ltmplabelValues = new double[]{ 58.5, 57.5, 56.5, 55.5, 54.5, 53.5, 52.5, 51.5, 50.5, 49.5, 48.5, 47.5, 46.5,
                        45.5, 44.5, 43.5, 42.5, 41.5, 40.5, 39.5, 38.5, 37.5, 36.5, 35.5, 34.5, 33.5, 32.5, 31.5, 
                        30.5, 29.5, 28.5, 27.5, 26.5, 25.5, 24.5 };
                    this.sigFigs = 1;
                    break;
                case ColorTableName.Medmont: //Medmont;
                    // Sixteen slots, the same count as the sixteen Medmont color rows.
                    ltmplabelValues = new double[16];
                    for (int i = 0; i < 16; i++) {
                        // Counts down from 50 in steps of 1: i = 0 gives 50 and i = 15 gives 35.
                        // These whole numbers leave sigFigs at 0.
                        ltmplabelValues[i] = 50 - i * 1;
                    } 
                    break;
                case ColorTableName.TMSAbsolute: //TMS 1;
                    // 26 values, the same count as the TMSAbsolute color rows. They fall in steps
                    // of 5 from 101.5 to 56.5, then take 50.5, then steps of 1.5 from 49 to 35.5,
                    // then steps of 5 from 29 to 9. Index 10 is 50.5 and index 20 is 35.5.
                    ltmplabelValues = new double[] { 101.5, 96.5, 91.5, 86.5, 81.5, 76.5, 71.5, 66.5, 61.5, 56.5, 50.5, 49, 47.5, 46, 44.5, 43, 41.5, 40, 38.5, 37, 35.5, 29, 24, 19, 14, 9 };
                    this.sigFigs = 1;
                    break;
                default: //default;
                    // Handles every name without its own case here. The length is fixed at 17
                    // whatever the size of the color table: Gray256 and Thermal have 256 rows,
                    // TMSNormalized 11 and KeratronShort 14.
                    ltmplabelValues = new double[17];
                    // The loop uses i <= 16, which matches the 17-slot length, so index 16 is
                    // written and nothing runs past the end of the array.
                    for (int i = 0; i <= 16; i++) {
                        // Steps down by 16 from 256: i = 1 gives 240, i = 8 gives 128 and i = 16
                        // gives 0.
                        ltmplabelValues[i] = 256 - i * 16;
                    }
                    break;
            }
            // Returned rather than stored. The constructor assigns the result to labelValues, and
            // sigFigs has already been set inside the switch where needed.
            return ltmplabelValues;
        }

        /// <summary>
        /// Returns a new byte[n, 3] table for name, with each row one step of the scale and row 0
        /// pairing with the highest label. Most cases list their rows literally. Fluorescein and
        /// the three gray cases compute their rows, and Thermal and the default case fill a 256-row
        /// work array and then copy it in reverse. Any name without a case gets the default table.
        /// </summary>
        public static byte[,] GetColorTable(ColorTableName name) {
            byte[,] tableArray;
            // A work array used only by Thermal and the default case. It stays null on every other
            // path and is never returned; only tableArray leaves the method.
            byte[,] rainbow = null;
            // Each case ends in break and C# does not let one case fall into the next, so the
            // order of the cases has no effect on the result.
            switch (name) {
                case ColorTableName.Fluorescein:
                    // Eleven rows, matching the eleven Fluorescein labels from 100 down to 0.
                    int fluoColors = 11;
                    // The largest value written, which goes into row 0 because of the reversed row
                    // index below.
                    int maxGreen = 255;
                    // Columns 0 and 2 are never written, so they keep the zero that every new byte
                    // array starts with.
                    tableArray = new byte[fluoColors, 3];
                    double fraction;
                    
                    for (int i = 0; i < fluoColors; i++) {
                        // Divides by 10.0, not 10, so the quotient is a double. Integer division
                        // would give 0 for every i below 10 and 1 only at i = 10, leaving nine
                        // rows at zero.
                        fraction = i / (fluoColors - 1.0);
                        // The index fluoColors - 1 - i reverses the order, so i = 10 writes row 0
                        // and i = 0 writes row 10. Math.Round with one argument rounds halves to
                        // even: i = 3 gives 76.5, which becomes 76, and i = 5 gives 127.5, which
                        // becomes 128.
                        tableArray[fluoColors - 1 - i, 1] = (byte)Math.Round(maxGreen * fraction);
                    }
                    break;
                case ColorTableName.Humphrey: //Humphrey;
                    // 24 literal rows read in order, so row 0 pairs with label 50 and row 23 with
                    // label 38.5. The row count must stay at 24, the length of the Humphrey label
                    // list, for every color to keep its label.
                    tableArray = new byte[,] {
                        { 150, 0, 1 },
                        { 190, 0, 0 },
                        { 254, 0, 0 },
                        { 251, 31, 0 },
                        { 253, 65, 1 },
                        { 252, 99, 6 },
                        { 251, 132, 2 },
                        { 241, 153, 1 },
                        { 255, 204, 0 },
                        { 255, 255, 1 },
                        { 204, 255, 0 },
                        { 153, 254, 0 },
                        { 101, 255, 0 },
                        { 51, 255, 0 },
                        { 0, 225, 1 },
                        { 4, 219, 90 },
                        { 0, 255, 161 },
                        { 0, 240, 241 },
                        { 0, 175, 240 },
                        { 0, 120, 255 },
                        { 0, 80, 231 },
                        { 0, 50, 255 },
                        { 0, 0, 254 },
                        { 15, 0, 151 }
                    };
                    break;
                case ColorTableName.TMSAbsolute:
                    // 26 rows, one for each TMSAbsolute label, and here the row comments carry the
                    // same numbers as that label list. Rows 10 to 20 repeat the 11 TMSNormalized
                    // rows in the same order, followed by five more rows.
                    tableArray = new byte[,] {
                        { 252, 252, 252 }, //101.5;
						{ 252, 220, 220 }, //96.5;
                        { 252, 204, 204 }, //91.5; 
                        { 252, 188, 188 }, //86.5;
                        { 252, 172, 172 }, //81.5;
						{ 252, 156, 156 }, //76.5;
						{ 252, 140, 140 }, //71.5;
						{ 252, 124, 124 }, //66.5;
						{ 252, 92, 92 }, //61.5;
						{ 252, 60, 60 }, //56.5;
                        //48 & 46;
						{ 252, 12, 0 }, //50.5;
                        { 252, 92, 0 }, //49;
                        { 252, 124, 0 }, //47.5;
                        { 252, 188, 0 }, //46;
                        { 252, 252, 0 }, //44.5;
                        { 176, 252, 0 }, //43;
						{ 0, 252, 0 }, //41.5;				
						{ 0, 192, 60 }, //40;
						{ 0, 144, 108 }, //38.5;
						{ 0, 96, 156 }, //37;
                        { 0, 0, 252 }, //35.5;
                        { 0, 0, 192 }, //29;
                        { 0, 0, 160 }, //24;
                        { 0, 0, 112 }, //19;
                        { 0, 0, 180 }, //14;
						{ 0, 0, 48 } //9;
                    };
                    break;
                case ColorTableName.TMSNormalized:
                    // 11 rows. GetAbsoluteLabelValues has no case for this name, so an instance
                    // built with it holds these 11 colors beside the 17 default labels from 256
                    // down to 0.
                    tableArray = new byte[,] { //Tms Normalized;    
						{ 252, 12, 0 }, //50.5;
                        { 252, 92, 0 }, //49;
                        { 252, 124, 0 }, //47.5;
                        { 252, 188, 0 }, //46;
                        { 252, 252, 0 }, //44.5;
                        { 176, 252, 0 }, //43;
						{ 0, 252, 0 }, //41.5;
						{ 0, 192, 60 }, //40;
						{ 0, 144, 108 }, //38.5;
						{ 0, 96, 156 }, //37;
                        { 0, 0, 252 }
                    };
                    break;
                case ColorTableName.Medmont:
                    // 16 rows, one for each Medmont label from 50 down to 35. Values written as 00
                    // are plain decimal integer literals, because C# has no octal form.
                    tableArray = new byte[,] {
					    { 191, 00, 00 }, //50.5;
						{ 255, 15, 00 }, //49.5;
						{ 255, 79, 00 }, //48.5;
						{ 255, 142, 00 }, //47.5;
						{ 255, 206, 00 }, //46.5;
						{ 216, 255, 00 }, //45.5;
						{ 112, 255, 00 }, //44.5;
						{ 00, 255, 00 }, //43.5;
						{ 00, 255, 112 }, //42.5;
						{ 00, 255, 216 }, //41.5;
						{ 00, 198, 255 }, //40.5;
						{ 00, 119, 255 }, //39.5;
						{ 00, 45, 255 }, //38.5;
						{ 00, 00, 209 }, //37.5;
						{ 00, 00, 127 }, //36.5;
						{ 00, 00, 100 } //35.5;
                    };
                    break;
                case ColorTableName.Oculus:
                    
                    // 31 rows. Only their order matters to the code, which pairs row i with label
                    // i of the 31-value list that all Oculus names share. Adding or removing a row
                    // would shift every later color against its label.
                    tableArray = new byte[,] {
						{ 50, 50, 50 }, //50.0;
						{ 100, 100, 100 }, //48.0;
						{ 150, 150, 150 }, //46.0;
						{ 200, 200, 200 }, //45.0;
						{ 255, 175, 255 }, //44.0;
						{ 255, 70, 255 }, //43.0;
						{ 225, 0, 200 }, //42.0;
						{ 160, 0, 150 }, //41.0;
						{ 140, 0, 100 }, //40.0;
						{ 150, 0, 50 }, //39.0;
						{ 200, 0, 00 }, //38.0;
						{ 250, 00, 00 }, //37.0;
						{ 250, 100, 00 }, //36.0;
						{ 250, 150, 00 }, //35.0;
						{ 250, 200, 00 }, //34.0;
						{ 255, 255, 0 }, //33.0;
						{ 200, 255, 0 }, //32.0;
						{ 75, 235, 0 }, //31.0;
						{ 00, 205, 00 }, //30.0;
						{ 00, 170, 00 }, //29.0;
						{ 00, 150, 00 }, //28.0;
						{ 00, 110, 00 }, //27.0;
						{ 00, 90, 75 }, //26.0;
						{ 00, 90, 120 }, //26.0;
						{ 00, 50, 150 }, //24.0;
						{ 00, 00, 185 }, //23.0;
						{ 00, 00, 255 }, //22.0;
						{ 00, 138, 255 }, //21.0;
						{ 00, 200, 255 }, //20.0;
						{ 00, 240, 255 }, //19.0;
						{ 150, 255, 255 } //18.0;
                    };
                    break;
                case ColorTableName.OculusCurvat: //Oculus Curvat;
                    // Also 31 rows, so it lines up with the same shared Oculus label list. The row
                    // comments, which include negative numbers, are not read by any computation;
                    // pairing is by index alone.
                    tableArray = new byte[,] {
					    { 200, 100, 100 }, //92.00;
						{ 180, 80, 80 }, //88.00;
						{ 160, 50, 50 }, //84.00;
						{ 165, 0, 0 }, //76.00;
						{ 180, 00, 00 }, //68.00;
						{ 200, 50, 00 }, //64.00;
						{ 220, 80, 00 }, //56.00;
						{ 220, 110, 00 }, //50.00;
						{ 220, 150, 00 }, //46.0;
						{ 220, 170, 00 }, //44;
						{ 220, 200, 00 }, //42;
						{ 252, 230, 0 }, //40;
						{ 255, 255, 0 }, //38;
						{ 140, 252, 0 }, //34;
						{ 90, 230, 00 }, //30;
						{ 20, 210, 70 }, //26;
						{ 00, 240, 252 }, //20;
						{ 00, 210, 252 }, //18;
						{ 00, 185, 252 }, //16;
						{ 10, 160, 252 }, //14;
						{ 20, 120, 240 }, //12;
						{ 40, 100, 220 }, //10;
						{ 40, 60, 220 }, //08;
						{ 20, 00, 180 }, //06;
						{ 40, 00, 140 }, //04;
						{ 80, 40, 140 }, //02;
						{ 100, 40, 150 }, //-2
						{ 120, 40, 165 }, //-4;
						{ 140, 40, 180 }, //-6;
						{ 160, 40, 200 }, //-8;
						{ 180, 40, 220 } //-10;
                    };
                    break;
                case ColorTableName.OculusElevation: //Oculus Elevation;                    
                    // 31 rows matched by index to the shared Oculus labels, from 90 at row 0 to 10
                    // at row 30. Inserting a row here would push every later color one label down.
                    tableArray = new byte[,] {
					    { 103, 0, 99 }, //90.00;
						{ 104, 0, 96 }, //85.00;
						{ 100, 0, 98 }, //80.00;
						{ 135, 0, 126 }, //75.00;
						{ 185, 0, 186 }, //70.00;
						{ 202, 0, 207 }, //60.00;
						{ 215, 19, 215 }, //55.00;
						{ 231, 48, 236 }, //50;
						{ 253, 79, 252 }, //48;
						{ 5, 0, 192 }, //46;
						{ 0, 0, 255 }, //45;
						{ 0, 101, 255 }, //44;
						{ 0, 171, 255 }, //43;
						{ 3, 207, 234 }, //42;
						{ 47, 200, 48 }, //41;
						{ 3, 254, 3 }, //40;
						{ 156, 252, 4 }, //39;
						{ 251, 255, 79 }, //38;
						{ 255, 255, 41 }, //37;
						{ 255, 255, 0 }, //36;
						{ 255, 193, 20 }, //35;
						{ 255, 149, 7 }, //34;
						{ 255, 124, 125 }, //33;
						{ 255, 98, 83 }, //32;
						{ 255, 44, 44 }, //31;
						{ 255, 0, 0 }, //30;
						{ 226, 0, 0 }, //29;
						{ 207, 0, 0 }, //28;
						{ 190, 0, 0 }, //27;
						{ 178, 0, 0 }, //26;
						{ 142, 0, 0 } //24;
                    };
                    break;
                case ColorTableName.OculusKlyce: //Oculus Klyce;
                    // 31 rows. The first five rows hold one identical triple and the last two rows
                    // hold another, so the neighboring labels at each end of the scale share a
                    // color.
                    tableArray = new byte[,] {
					    { 255, 238, 248 }, //91.00;
						{ 255, 238, 248 }, //88.00;
						{ 255, 238, 248 }, //85.00;
						{ 255, 238, 248 }, //82.00;
						{ 255, 238, 248 }, //79.00;
						{ 255, 176, 187 }, //76.00;
						{ 255, 115, 125 }, //70.00;
						{ 255, 40, 50 }, //64.00;
						{ 255, 102, 0 }, //58.00;
						{ 255, 153, 0 }, //54.00;
						{ 252, 188, 0 }, //50.00;
						{ 254, 233, 0 }, //47.00;
						{ 209, 253, 30 }, //44.00;
						{ 134, 243, 56 }, //41.00;
						{ 80, 230, 51 }, //38.00;
						{ 51, 204, 51 }, //36.00;
						{ 37, 185, 65 }, //34.00;
						{ 21, 168, 82 }, //32.00;
						{ 0, 153, 102 }, //30.00;
						{ 0, 129, 129 }, //28.00;
						{ 0, 106, 157 }, //26.00;
						{ 0, 79, 181 }, //24.00;
						{ 0, 51, 204 }, //22.00;
						{ 0, 26, 204 }, //20.00;
						{ 0, 0, 204 }, //18.00;
						{ 0, 0, 187 }, //16.00;
						{ 0, 0, 170 }, //14.00;
						{ 0, 0, 153 }, //12.00;
						{ 0, 0, 112 }, //10.00;
						//8 & 6;
						{ 0, 0, 80 }, //4.00;
						{ 0, 0, 80 } //2.00;
                    };
                    break;
                case ColorTableName.OculusTMS: //Oculus TMS;
                    // 31 rows with no row comments. Index is the only link to a label, with row 0
                    // pairing with 90 and row 30 with 10 in the shared Oculus list.
                    tableArray = new byte[,] {
                        { 252, 220, 220 },
                        { 252, 188, 188 },
                        { 252, 156, 156 },
                        { 252, 132, 132 },
                        { 252, 108, 108 },
                        { 252, 81, 81 },
                        { 255, 60, 60 },
                        { 252, 36, 30 },
                        { 252, 12, 0 },
                        { 252, 92, 0 },
                        { 252, 134, 0 },
                        { 252, 188, 0 },
                        { 252, 231, 0 },
                        { 214, 252, 0 },
                        { 118, 252, 0 },
                        { 0, 252, 0 },
                        { 0, 212, 40 },
                        { 0, 180, 72 },
                        { 0, 156, 96 },
                        { 0, 128, 120 },
                        { 0, 96, 156 },
                        { 0, 48, 204 },
                        { 0, 0, 252 },
                        { 0, 0, 240 },
                        { 0, 0, 228 },
                        { 0, 0, 216 },
                        { 0, 0, 204 },
                        { 0, 0, 192 },
                        { 0, 0, 112 },
                        { 0, 0, 80 },
                        { 0, 0, 59 }
                    };
                    break;
                case ColorTableName.OrbscanElevation: //Orbscan Elevation;
                    // 35 rows, one for each OrbscanElevation label from 58.5 at row 0 down to 24.5
                    // at row 34.
                    tableArray = new byte[,] {
                        { 100, 60, 100 },
                        { 120, 60, 100 },
                        { 140, 60, 100 },
                        { 160, 40, 80 },
                        { 180, 20, 60 },
                        { 200, 0, 40 },
                        { 220, 0, 0 },
                        { 255, 45, 0 },
                        { 255, 68, 0 },
                        { 255, 90, 0 },
                        { 255, 112, 0 },
                        { 255, 134, 0 },
                        { 255, 157, 0 },
                        { 255, 179, 0 },
                        { 255, 201, 0 },
                        { 255, 223, 0 },
                        { 255, 245, 0 },
                        { 0, 220, 0 },
                        { 0, 245, 255 },
                        { 0, 226, 255 },
                        { 0, 207, 255 },
                        { 0, 188, 255 },
                        { 0, 169, 255 },
                        { 0, 150, 255 },
                        { 0, 131, 255 },
                        { 0, 112, 255 },
                        { 0, 93, 255 },
                        { 0, 75, 255 },
                        { 40, 20, 255 },
                        { 60, 0, 200 },
                        { 100, 0, 175 },
                        { 120, 0, 175 },
                        { 140, 0, 175 },
                        { 160, 0, 175 },
                        { 180, 0, 175 }
                    };
                    break;
                case ColorTableName.OrbscanPower: //Orbscan Power;
                    // 35 rows paired by index with the same 35 values that OrbscanElevation uses,
                    // but holding different colors.
                    tableArray = new byte[,] {
                        { 230, 140, 140 },
                        { 220, 120, 120 },
                        { 200, 100, 100 },
                        { 170, 80, 80 },
                        { 140, 60, 60 },
                        { 160, 0, 0 },
                        { 180, 0, 0 },
                        { 200, 50, 0 },
                        { 220, 80, 0 },
                        { 220, 110, 0 },
                        { 220, 140, 0 },
                        { 220, 170, 0 },
                        { 220, 200, 0 },
                        { 255, 230, 0 },
                        { 240, 255, 0 },
                        { 140, 245, 0 },
                        { 90, 230, 0 },
                        { 20, 210, 80 },
                        { 0, 240, 240 },
                        { 0, 210, 240 },
                        { 0, 190, 240 },
                        { 10, 160, 240 },
                        { 30, 120, 240 },
                        { 40, 100, 220 },
                        { 40, 60, 220 },
                        { 40, 0, 190 },
                        { 40, 0, 150 },
                        { 80, 40, 140 },
                        { 100, 40, 160 },
                        { 130, 40, 160 },
                        { 150, 40, 180 },
                        { 170, 40, 200 },
                        { 180, 60, 220 },
                        { 190, 80, 240 },
                        { 200, 100, 250 }
                    };
                    break;
                case ColorTableName.Gray256:                    
                    // 256 rows with all three columns equal. Row 255 - i receives i, so row 0 is
                    // (255, 255, 255) and row 255 is (0, 0, 0). For example, i = 10 writes 10 into
                    // row 245.
                    tableArray = new byte[256, 3];
                    for (int i = 0; i < 256; i++) {
                        // The byte cast never loses data here, because i stays within 0 to 255.
                        tableArray[255 - i, 0] = (byte)i;
                        tableArray[255 - i, 1] = (byte)i;
                        tableArray[255 - i, 2] = (byte)i;                  
                    }
                    break;
                case ColorTableName.InverseGray256:
                    // The same gray ramp in the opposite order: row i holds i, so row 0 is (0, 0,
                    // 0) and row 255 is (255, 255, 255).
                    tableArray = new byte[256, 3];
                    for (int i = 0; i < 256; i++) {
                        tableArray[i, 0] = (byte)i;
                        tableArray[i, 1] = (byte)i;
                        tableArray[i, 2] = (byte)i; 
                    }
                    break;
                case ColorTableName.GrayRedStaturation:
                    tableArray = new byte[256, 3];
                    // Stops at i = 254, so rows 1 to 255 receive gray values 254 down to 0 and row
                    // 0 is left at its zeroed default for the line after the loop.
                    for (int i = 0; i < 255; i++) {
                        tableArray[255 - i, 0] = (byte)i;
                        tableArray[255 - i, 1] = (byte)i;
                        tableArray[255 - i, 2] = (byte)i;
                    }
                    // Sets only column 0 of row 0, making that row (255, 0, 0) while row 1 holds
                    // the gray (254, 254, 254).
                    tableArray[0, 0] = 255;
                    break;
                case ColorTableName.KeratronShort://Keratron Shor tTable;
            
                    // 14 rows, several equal to Keratron rows: the first matches Keratron row 4
                    // and the last matches Keratron row 24. No label case exists for this name, so
                    // instances get the 17 default labels.
                    tableArray = new byte[,] {      {  237, 161, 173 },
                                                    {  237, 121, 129 },//24;
                                                    {  241,  57,  69 },//19;
                                                    {  249,  37,  33 },//14;
												    {  249, 125,  37 },//9.159;
												    {  239, 181,  37 },//4.098;
												    {  244, 241,  38 },//-0.95;
												    {  168, 241,  37 },//-7;
												    {   44, 241,  48 },//-14;
												    {    2, 141, 122 },//-24;
												    {    1,   1, 213 },//-38.54;
												    {    2,   1, 181 },//-40;
												    {    3,   1, 162 },//-41.46;
												    {    2,   5,  82 } //-123;
                    };
                    break;
                case ColorTableName.Keratron: //Keratron;                   
                    // 26 rows, the same count as the Keratron label list, paired by index only.
                    // Row 0 pairs with 100.5 and row 25, which holds (0, 0, 0), pairs with the
                    // last label in that list.
                    tableArray = new byte[,] {
					    { 237, 233, 248 }, //101.5;
						{ 237, 204, 221 }, //96.5;
						{ 238, 185, 201 }, //91.5; 
						{ 237, 173, 189 }, //86.5;
						{ 237, 161, 173 }, //81.5;
						{ 238, 145, 156 }, //76.5;
						{ 238, 133, 147 }, //71.5;
						{ 238, 121, 129 }, //66.5;
						{ 243,  89, 101 }, //61.5;
						{ 241,  57,  69 }, //56.5;
					    //51.4;
						{ 249,  37,  33 }, //50.5;
						{ 244,  98,  25 }, //49;
						{ 249, 125,  37 }, //47.5;
						{ 239, 181,  37 }, //46;
						{ 244, 241,  38 }, //44.5;
						{ 168, 241,  37 }, //43;
						{  44, 241,  48 }, //41.5;
						{  32, 181,  77 }, //40;
						{   2, 141, 122 }, //38.5;
						{   2,  94, 169 }, //37;
					    //33.9;
						{   1,   1, 213 }, //29;
						{   2,   1, 181 }, //24;
						{   3,   1, 162 }, //19;
						{   2,   5, 122 }, //14;
						{   2,   5,  82 }, //9;						
                        {    0,   0,   0 } //-10000;
                    };
                    break;
                case ColorTableName.Thermal: //Thermal;
                    // Builds 256 rows by filling the work array by hand and then copying it
                    // reversed into the result. Every row from 0 to 255 below receives all three
                    // columns, so no row keeps the zero default.
                    tableArray = new byte[256, 3];
                    rainbow = new byte[256, 3];
                    // Each group of three assignments sets columns 0, 1 and 2 of one work row, and
                    // the rows are written in increasing order from 0.
                    rainbow[0, 0] = 20;
	                rainbow[0, 1] = 21;
	                rainbow[0, 2] = 39;
	                rainbow[1, 0] = 3;
                    rainbow[1, 1] = 13;
                    rainbow[1, 2] = 22;
                    rainbow[2, 0] = 0;
                    rainbow[2, 1] = 16;
                    rainbow[2, 2] = 31;
                    rainbow[3, 0] = 0;
                    rainbow[3, 1] = 13;
                    rainbow[3, 2] = 45;
                    rainbow[4, 0] = 0;
                    rainbow[4, 1] = 11;
                    rainbow[4, 2] = 57;
                    rainbow[5, 0] = 1;
                    rainbow[5, 1] = 8;
                    rainbow[5, 2] = 63;
                    rainbow[6, 0] = 1;
                    rainbow[6, 1] = 6;
                    rainbow[6, 2] = 61;
                    rainbow[7, 0] = 4;
                    rainbow[7, 1] = 7;
                    rainbow[7, 2] = 60;
                    rainbow[8, 0] = 2;
                    rainbow[8, 1] = 7;
                    rainbow[8, 2] = 65;
                    rainbow[9, 0] = 1;
                    rainbow[9, 1] = 6;
                    rainbow[9, 2] = 72;
                    rainbow[10, 0] = 1;
                    rainbow[10, 1] = 6;
                    rainbow[10, 2] = 74;
                    rainbow[11, 0] = 1;
                    rainbow[11, 1] = 5;
                    rainbow[11, 2] = 79;
                    rainbow[12, 0] = 2;
                    rainbow[12, 1] = 3;
                    rainbow[12, 2] = 86;
                    rainbow[13, 0] = 4;
                    rainbow[13, 1] = 1;
                    rainbow[13, 2] = 90;
                    rainbow[14, 0] = 6;
                    rainbow[14, 1] = 0;
                    rainbow[14, 2] = 96;
                    rainbow[15, 0] = 10;
                    rainbow[15, 1] = 0;
                    rainbow[15, 2] = 99;
                    rainbow[16, 0] = 15;
                    rainbow[16, 1] = 0;
                    rainbow[16, 2] = 101;
                    rainbow[17, 0] = 19;
                    rainbow[17, 1] = 0;
                    rainbow[17, 2] = 105;
                    rainbow[18, 0] = 23;
                    rainbow[18, 1] = 0;
                    rainbow[18, 2] = 104;
                    rainbow[19, 0] = 26;
                    rainbow[19, 1] = 0;
                    rainbow[19, 2] = 107;
                    rainbow[20, 0] = 25;
                    rainbow[20, 1] = 1;
                    rainbow[20, 2] = 111;
                    rainbow[21, 0] = 25;
                    rainbow[21, 1] = 3;
                    rainbow[21, 2] = 114;
                    rainbow[22, 0] = 30;
                    rainbow[22, 1] = 3;
                    rainbow[22, 2] = 118;
                    rainbow[23, 0] = 34;
                    rainbow[23, 1] = 3;
                    rainbow[23, 2] = 122;
                    rainbow[24, 0] = 38;
                    rainbow[24, 1] = 2;
                    rainbow[24, 2] = 128;
                    rainbow[25, 0] = 42;
                    rainbow[25, 1] = 1;
                    rainbow[25, 2] = 131;
                    rainbow[26, 0] = 48;
                    rainbow[26, 1] = 0;
                    rainbow[26, 2] = 135;
                    rainbow[27, 0] = 52;
                    rainbow[27, 1] = 0;
                    rainbow[27, 2] = 137;
                    rainbow[28, 0] = 54;
                    rainbow[28, 1] = 0;
                    rainbow[28, 2] = 137;
                    rainbow[29, 0] = 56;
                    rainbow[29, 1] = 0;
                    rainbow[29, 2] = 137;
                    rainbow[30, 0] = 61;
                    rainbow[30, 1] = 0;
                    rainbow[30, 2] = 137;
                    rainbow[31, 0] = 62;
                    rainbow[31, 1] = 0;
                    rainbow[31, 2] = 137;
                    rainbow[32, 0] = 63;
                    rainbow[32, 1] = 2;
                    rainbow[32, 2] = 142;
                    rainbow[33, 0] = 64;
                    rainbow[33, 1] = 2;
                    rainbow[33, 2] = 145;
                    rainbow[34, 0] = 66;
                    rainbow[34, 1] = 2;
                    rainbow[34, 2] = 150;
                    rainbow[35, 0] = 68;
                    rainbow[35, 1] = 2;
                    rainbow[35, 2] = 152;
                    rainbow[36, 0] = 72;
                    rainbow[36, 1] = 1;
                    rainbow[36, 2] = 157;
                    rainbow[37, 0] = 76;
                    rainbow[37, 1] = 0;
                    rainbow[37, 2] = 160;
                    rainbow[38, 0] = 81;
                    rainbow[38, 1] = 1;
                    rainbow[38, 2] = 162;
                    rainbow[39, 0] = 84;
                    rainbow[39, 1] = 0;
                    rainbow[39, 2] = 162;
                    rainbow[40, 0] = 85;
                    rainbow[40, 1] = 0;
                    rainbow[40, 2] = 163;
                    rainbow[41, 0] = 86;
                    rainbow[41, 1] = 0;
                    rainbow[41, 2] = 161;
                    rainbow[42, 0] = 88;
                    rainbow[42, 1] = 1;
                    rainbow[42, 2] = 158;
                    rainbow[43, 0] = 91;
                    rainbow[43, 1] = 1;
                    rainbow[43, 2] = 159;
                    rainbow[44, 0] = 96;
                    rainbow[44, 1] = 1;
                    rainbow[44, 2] = 163;
                    rainbow[45, 0] = 100;
                    rainbow[45, 1] = 2;
                    rainbow[45, 2] = 167;
                    rainbow[46, 0] = 103;
                    rainbow[46, 1] = 0;
                    rainbow[46, 2] = 167;
                    rainbow[47, 0] = 103;
                    rainbow[47, 1] = 0;
                    rainbow[47, 2] = 165;
                    rainbow[48, 0] = 108;
                    rainbow[48, 1] = 0;
                    rainbow[48, 2] = 166;
                    rainbow[49, 0] = 111;
                    rainbow[49, 1] = 0;
                    rainbow[49, 2] = 165;
                    rainbow[50, 0] = 115;
                    rainbow[50, 1] = 0;
                    rainbow[50, 2] = 165;
                    rainbow[51, 0] = 118;
                    rainbow[51, 1] = 0;
                    rainbow[51, 2] = 164;
                    rainbow[52, 0] = 121;
                    rainbow[52, 1] = 0;
                    rainbow[52, 2] = 165;
                    rainbow[53, 0] = 123;
                    rainbow[53, 1] = 1;
                    rainbow[53, 2] = 164;
                    rainbow[54, 0] = 125;
                    rainbow[54, 1] = 0;
                    rainbow[54, 2] = 164;
                    rainbow[55, 0] = 127;
                    rainbow[55, 1] = 0;
                    rainbow[55, 2] = 165;
                    rainbow[56, 0] = 126;
                    rainbow[56, 1] = 1;
                    rainbow[56, 2] = 167;
                    rainbow[57, 0] = 130;
                    rainbow[57, 1] = 0;
                    rainbow[57, 2] = 168;
                    rainbow[58, 0] = 132;
                    rainbow[58, 1] = 1;
                    rainbow[58, 2] = 169;
                    rainbow[59, 0] = 134;
                    rainbow[59, 1] = 1;
                    rainbow[59, 2] = 170;
                    rainbow[60, 0] = 136;
                    rainbow[60, 1] = 0;
                    rainbow[60, 2] = 168;
                    rainbow[61, 0] = 140;
                    rainbow[61, 1] = 1;
                    rainbow[61, 2] = 166;
                    rainbow[62, 0] = 144;
                    rainbow[62, 1] = 0;
                    rainbow[62, 2] = 162;
                    rainbow[63, 0] = 146;
                    rainbow[63, 1] = 0;
                    rainbow[63, 2] = 161;
                    // Work row 64 ends up as result row 191, because the copy at the end of this
                    // case maps work row r to result row 255 - r.
                    rainbow[64, 0] = 150;
                    rainbow[64, 1] = 0;
                    rainbow[64, 2] = 160;
                    rainbow[65, 0] = 153;
                    rainbow[65, 1] = 1;
                    rainbow[65, 2] = 161;
                    rainbow[66, 0] = 156;
                    rainbow[66, 1] = 2;
                    rainbow[66, 2] = 162;
                    rainbow[67, 0] = 158;
                    rainbow[67, 1] = 2;
                    rainbow[67, 2] = 163;
                    rainbow[68, 0] = 158;
                    rainbow[68, 1] = 4;
                    rainbow[68, 2] = 162;
                    rainbow[69, 0] = 156;
                    rainbow[69, 1] = 7;
                    rainbow[69, 2] = 161;
                    rainbow[70, 0] = 157;
                    rainbow[70, 1] = 8;
                    rainbow[70, 2] = 162;
                    rainbow[71, 0] = 158;
                    rainbow[71, 1] = 7;
                    rainbow[71, 2] = 164;
                    rainbow[72, 0] = 162;
                    rainbow[72, 1] = 8;
                    rainbow[72, 2] = 164;
                    rainbow[73, 0] = 164;
                    rainbow[73, 1] = 9;
                    rainbow[73, 2] = 163;
                    rainbow[74, 0] = 167;
                    rainbow[74, 1] = 10;
                    rainbow[74, 2] = 163;
                    rainbow[75, 0] = 168;
                    rainbow[75, 1] = 9;
                    rainbow[75, 2] = 161;
                    rainbow[76, 0] = 171;
                    rainbow[76, 1] = 11;
                    rainbow[76, 2] = 161;
                    rainbow[77, 0] = 173;
                    rainbow[77, 1] = 11;
                    rainbow[77, 2] = 159;
                    rainbow[78, 0] = 175;
                    rainbow[78, 1] = 12;
                    rainbow[78, 2] = 157;
                    rainbow[79, 0] = 176;
                    rainbow[79, 1] = 13;
                    rainbow[79, 2] = 156;
                    rainbow[80, 0] = 174;
                    rainbow[80, 1] = 16;
                    rainbow[80, 2] = 152;
                    rainbow[81, 0] = 177;
                    rainbow[81, 1] = 17;
                    rainbow[81, 2] = 151;
                    rainbow[82, 0] = 178;
                    rainbow[82, 1] = 18;
                    rainbow[82, 2] = 150;
                    rainbow[83, 0] = 179;
                    rainbow[83, 1] = 20;
                    rainbow[83, 2] = 149;
                    rainbow[84, 0] = 181;
                    rainbow[84, 1] = 21;
                    rainbow[84, 2] = 147;
                    rainbow[85, 0] = 184;
                    rainbow[85, 1] = 22;
                    rainbow[85, 2] = 144;
                    rainbow[86, 0] = 188;
                    rainbow[86, 1] = 23;
                    rainbow[86, 2] = 141;
                    rainbow[87, 0] = 189;
                    rainbow[87, 1] = 25;
                    rainbow[87, 2] = 140;
                    rainbow[88, 0] = 193;
                    rainbow[88, 1] = 25;
                    rainbow[88, 2] = 136;
                    rainbow[89, 0] = 196;
                    rainbow[89, 1] = 26;
                    rainbow[89, 2] = 133;
                    rainbow[90, 0] = 197;
                    rainbow[90, 1] = 27;
                    rainbow[90, 2] = 134;
                    rainbow[91, 0] = 198;
                    rainbow[91, 1] = 28;
                    rainbow[91, 2] = 135;
                    rainbow[92, 0] = 200;
                    rainbow[92, 1] = 29;
                    rainbow[92, 2] = 133;
                    rainbow[93, 0] = 200;
                    rainbow[93, 1] = 29;
                    rainbow[93, 2] = 131;
                    rainbow[94, 0] = 201;
                    rainbow[94, 1] = 31;
                    rainbow[94, 2] = 130;
                    rainbow[95, 0] = 202;
                    rainbow[95, 1] = 32;
                    rainbow[95, 2] = 129;
                    rainbow[96, 0] = 203;
                    rainbow[96, 1] = 34;
                    rainbow[96, 2] = 125;
                    rainbow[97, 0] = 204;
                    rainbow[97, 1] = 36;
                    rainbow[97, 2] = 123;
                    rainbow[98, 0] = 205;
                    rainbow[98, 1] = 38;
                    rainbow[98, 2] = 120;
                    rainbow[99, 0] = 206;
                    rainbow[99, 1] = 40;
                    rainbow[99, 2] = 116;
                    rainbow[100, 0] = 207;
                    rainbow[100, 1] = 41;
                    rainbow[100, 2] = 113;
                    rainbow[101, 0] = 208;
                    rainbow[101, 1] = 43;
                    rainbow[101, 2] = 111;
                    rainbow[102, 0] = 209;
                    rainbow[102, 1] = 44;
                    rainbow[102, 2] = 110;
                    rainbow[103, 0] = 210;
                    rainbow[103, 1] = 46;
                    rainbow[103, 2] = 109;
                    rainbow[104, 0] = 215;
                    rainbow[104, 1] = 44;
                    rainbow[104, 2] = 112;
                    rainbow[105, 0] = 216;
                    rainbow[105, 1] = 46;
                    rainbow[105, 2] = 109;
                    rainbow[106, 0] = 217;
                    rainbow[106, 1] = 47;
                    rainbow[106, 2] = 109;
                    rainbow[107, 0] = 218;
                    rainbow[107, 1] = 49;
                    rainbow[107, 2] = 108;
                    rainbow[108, 0] = 219;
                    rainbow[108, 1] = 51;
                    rainbow[108, 2] = 103;
                    rainbow[109, 0] = 220;
                    rainbow[109, 1] = 52;
                    rainbow[109, 2] = 101;
                    rainbow[110, 0] = 221;
                    rainbow[110, 1] = 54;
                    rainbow[110, 2] = 98;
                    rainbow[111, 0] = 221;
                    rainbow[111, 1] = 55;
                    rainbow[111, 2] = 95;
                    rainbow[112, 0] = 222;
                    rainbow[112, 1] = 56;
                    rainbow[112, 2] = 96;
                    rainbow[113, 0] = 222;
                    rainbow[113, 1] = 58;
                    rainbow[113, 2] = 92;
                    rainbow[114, 0] = 223;
                    rainbow[114, 1] = 60;
                    rainbow[114, 2] = 89;
                    rainbow[115, 0] = 225;
                    rainbow[115, 1] = 61;
                    rainbow[115, 2] = 88;
                    rainbow[116, 0] = 229;
                    rainbow[116, 1] = 63;
                    rainbow[116, 2] = 87;
                    rainbow[117, 0] = 230;
                    rainbow[117, 1] = 64;
                    rainbow[117, 2] = 84;
                    rainbow[118, 0] = 231;
                    rainbow[118, 1] = 66;
                    rainbow[118, 2] = 83;
                    rainbow[119, 0] = 233;
                    rainbow[119, 1] = 67;
                    rainbow[119, 2] = 81;
                    rainbow[120, 0] = 233;
                    rainbow[120, 1] = 69;
                    rainbow[120, 2] = 76;
                    rainbow[121, 0] = 234;
                    rainbow[121, 1] = 71;
                    rainbow[121, 2] = 76;
                    rainbow[122, 0] = 235;
                    rainbow[122, 1] = 73;
                    rainbow[122, 2] = 71;
                    rainbow[123, 0] = 236;
                    rainbow[123, 1] = 74;
                    rainbow[123, 2] = 69;
                    rainbow[124, 0] = 237;
                    rainbow[124, 1] = 76;
                    rainbow[124, 2] = 68;
                    rainbow[125, 0] = 238;
                    rainbow[125, 1] = 78;
                    rainbow[125, 2] = 66;
                    rainbow[126, 0] = 240;
                    rainbow[126, 1] = 78;
                    rainbow[126, 2] = 65;
                    rainbow[127, 0] = 241;
                    rainbow[127, 1] = 79;
                    rainbow[127, 2] = 64;
                    // Work row 128 lands at result row 127. The reversal swaps the two halves of
                    // the table around the midpoint between rows 127 and 128.
                    rainbow[128, 0] = 244;
                    rainbow[128, 1] = 78;
                    rainbow[128, 2] = 62;
                    rainbow[129, 0] = 245;
                    rainbow[129, 1] = 80;
                    rainbow[129, 2] = 61;
                    rainbow[130, 0] = 246;
                    rainbow[130, 1] = 81;
                    rainbow[130, 2] = 59;
                    rainbow[131, 0] = 246;
                    rainbow[131, 1] = 86;
                    rainbow[131, 2] = 54;
                    rainbow[132, 0] = 247;
                    rainbow[132, 1] = 89;
                    rainbow[132, 2] = 50;
                    rainbow[133, 0] = 247;
                    rainbow[133, 1] = 92;
                    rainbow[133, 2] = 48;
                    rainbow[134, 0] = 245;
                    rainbow[134, 1] = 92;
                    rainbow[134, 2] = 48;
                    rainbow[135, 0] = 246;
                    rainbow[135, 1] = 93;
                    rainbow[135, 2] = 49;
                    rainbow[136, 0] = 245;
                    rainbow[136, 1] = 98;
                    rainbow[136, 2] = 44;
                    rainbow[137, 0] = 245;
                    rainbow[137, 1] = 101;
                    rainbow[137, 2] = 41;
                    rainbow[138, 0] = 247;
                    rainbow[138, 1] = 103;
                    rainbow[138, 2] = 33;
                    rainbow[139, 0] = 247;
                    rainbow[139, 1] = 104;
                    rainbow[139, 2] = 26;
                    rainbow[140, 0] = 251;
                    rainbow[140, 1] = 105;
                    rainbow[140, 2] = 32;
                    rainbow[141, 0] = 252;
                    rainbow[141, 1] = 103;
                    rainbow[141, 2] = 37;
                    rainbow[142, 0] = 253;
                    rainbow[142, 1] = 104;
                    rainbow[142, 2] = 38;
                    rainbow[143, 0] = 252;
                    rainbow[143, 1] = 108;
                    rainbow[143, 2] = 37;
                    rainbow[144, 0] = 251;
                    rainbow[144, 1] = 110;
                    rainbow[144, 2] = 31;
                    rainbow[145, 0] = 252;
                    rainbow[145, 1] = 111;
                    rainbow[145, 2] = 31;
                    rainbow[146, 0] = 253;
                    rainbow[146, 1] = 114;
                    rainbow[146, 2] = 29;
                    rainbow[147, 0] = 252;
                    rainbow[147, 1] = 117;
                    rainbow[147, 2] = 27;
                    rainbow[148, 0] = 252;
                    rainbow[148, 1] = 119;
                    rainbow[148, 2] = 26;
                    rainbow[149, 0] = 250;
                    rainbow[149, 1] = 120;
                    rainbow[149, 2] = 22;
                    rainbow[150, 0] = 250;
                    rainbow[150, 1] = 123;
                    rainbow[150, 2] = 20;
                    rainbow[151, 0] = 251;
                    rainbow[151, 1] = 124;
                    rainbow[151, 2] = 19;
                    rainbow[152, 0] = 255;
                    rainbow[152, 1] = 124;
                    rainbow[152, 2] = 18;
                    rainbow[153, 0] = 254;
                    rainbow[153, 1] = 126;
                    rainbow[153, 2] = 17;
                    rainbow[154, 0] = 254;
                    rainbow[154, 1] = 128;
                    rainbow[154, 2] = 18;
                    rainbow[155, 0] = 255;
                    rainbow[155, 1] = 129;
                    rainbow[155, 2] = 18;
                    // Work rows 156 and 157 hold the same triple, as do rows 159 and 160, so those
                    // pairs give two neighboring result rows the same color.
                    rainbow[156, 0] = 255;
                    rainbow[156, 1] = 131;
                    rainbow[156, 2] = 15;
                    rainbow[157, 0] = 255;
                    rainbow[157, 1] = 131;
                    rainbow[157, 2] = 15;
                    rainbow[158, 0] = 254;
                    rainbow[158, 1] = 134;
                    rainbow[158, 2] = 14;
                    rainbow[159, 0] = 255;
                    rainbow[159, 1] = 135;
                    rainbow[159, 2] = 12;
                    rainbow[160, 0] = 255;
                    rainbow[160, 1] = 135;
                    rainbow[160, 2] = 12;
                    rainbow[161, 0] = 255;
                    rainbow[161, 1] = 139;
                    rainbow[161, 2] = 8;
                    rainbow[162, 0] = 254;
                    rainbow[162, 1] = 140;
                    rainbow[162, 2] = 7;
                    rainbow[163, 0] = 254;
                    rainbow[163, 1] = 142;
                    rainbow[163, 2] = 8;
                    rainbow[164, 0] = 254;
                    rainbow[164, 1] = 144;
                    rainbow[164, 2] = 5;
                    rainbow[165, 0] = 255;
                    rainbow[165, 1] = 145;
                    rainbow[165, 2] = 4;
                    rainbow[166, 0] = 253;
                    rainbow[166, 1] = 148;
                    rainbow[166, 2] = 5;
                    rainbow[167, 0] = 252;
                    rainbow[167, 1] = 150;
                    rainbow[167, 2] = 5;
                    rainbow[168, 0] = 253;
                    rainbow[168, 1] = 151;
                    rainbow[168, 2] = 6;
                    rainbow[169, 0] = 253;
                    rainbow[169, 1] = 153;
                    rainbow[169, 2] = 7;
                    rainbow[170, 0] = 253;
                    rainbow[170, 1] = 155;
                    rainbow[170, 2] = 6;
                    rainbow[171, 0] = 253;
                    rainbow[171, 1] = 155;
                    rainbow[171, 2] = 6;
                    rainbow[172, 0] = 252;
                    rainbow[172, 1] = 157;
                    rainbow[172, 2] = 5;
                    rainbow[173, 0] = 251;
                    rainbow[173, 1] = 160;
                    rainbow[173, 2] = 7;
                    rainbow[174, 0] = 252;
                    rainbow[174, 1] = 163;
                    rainbow[174, 2] = 7;
                    rainbow[175, 0] = 253;
                    rainbow[175, 1] = 164;
                    rainbow[175, 2] = 8;
                    rainbow[176, 0] = 255;
                    rainbow[176, 1] = 166;
                    rainbow[176, 2] = 4;
                    rainbow[177, 0] = 255;
                    rainbow[177, 1] = 166;
                    rainbow[177, 2] = 4;
                    rainbow[178, 0] = 254;
                    rainbow[178, 1] = 167;
                    rainbow[178, 2] = 2;
                    rainbow[179, 0] = 255;
                    rainbow[179, 1] = 168;
                    rainbow[179, 2] = 3;
                    rainbow[180, 0] = 255;
                    rainbow[180, 1] = 170;
                    rainbow[180, 2] = 2;
                    rainbow[181, 0] = 255;
                    rainbow[181, 1] = 172;
                    rainbow[181, 2] = 4;
                    rainbow[182, 0] = 255;
                    rainbow[182, 1] = 175;
                    rainbow[182, 2] = 4;
                    rainbow[183, 0] = 254;
                    rainbow[183, 1] = 176;
                    rainbow[183, 2] = 5;
                    rainbow[184, 0] = 254;
                    rainbow[184, 1] = 178;
                    rainbow[184, 2] = 4;
                    rainbow[185, 0] = 254;
                    rainbow[185, 1] = 180;
                    rainbow[185, 2] = 5;
                    rainbow[186, 0] = 255;
                    rainbow[186, 1] = 181;
                    rainbow[186, 2] = 4;
                    rainbow[187, 0] = 255;
                    rainbow[187, 1] = 183;
                    rainbow[187, 2] = 3;
                    rainbow[188, 0] = 254;
                    rainbow[188, 1] = 183;
                    rainbow[188, 2] = 3;
                    rainbow[189, 0] = 255;
                    rainbow[189, 1] = 185;
                    rainbow[189, 2] = 2;
                    rainbow[190, 0] = 255;
                    rainbow[190, 1] = 187;
                    rainbow[190, 2] = 0;
                    rainbow[191, 0] = 254;
                    rainbow[191, 1] = 189;
                    rainbow[191, 2] = 1;
                    rainbow[192, 0] = 254;
                    rainbow[192, 1] = 191;
                    rainbow[192, 2] = 0;
                    rainbow[193, 0] = 253;
                    rainbow[193, 1] = 193;
                    rainbow[193, 2] = 0;
                    rainbow[194, 0] = 253;
                    rainbow[194, 1] = 195;
                    rainbow[194, 2] = 0;
                    rainbow[195, 0] = 252;
                    rainbow[195, 1] = 195;
                    rainbow[195, 2] = 2;
                    rainbow[196, 0] = 253;
                    rainbow[196, 1] = 196;
                    rainbow[196, 2] = 3;
                    rainbow[197, 0] = 253;
                    rainbow[197, 1] = 198;
                    rainbow[197, 2] = 7;
                    rainbow[198, 0] = 253;
                    rainbow[198, 1] = 199;
                    rainbow[198, 2] = 11;
                    rainbow[199, 0] = 254;
                    rainbow[199, 1] = 200;
                    rainbow[199, 2] = 16;
                    rainbow[200, 0] = 253;
                    rainbow[200, 1] = 203;
                    rainbow[200, 2] = 8;
                    rainbow[201, 0] = 253;
                    rainbow[201, 1] = 203;
                    rainbow[201, 2] = 8;
                    rainbow[202, 0] = 253;
                    rainbow[202, 1] = 205;
                    rainbow[202, 2] = 11;
                    rainbow[203, 0] = 254;
                    rainbow[203, 1] = 207;
                    rainbow[203, 2] = 16;
                    rainbow[204, 0] = 255;
                    rainbow[204, 1] = 207;
                    rainbow[204, 2] = 19;
                    rainbow[205, 0] = 255;
                    rainbow[205, 1] = 209;
                    rainbow[205, 2] = 18;
                    rainbow[206, 0] = 255;
                    rainbow[206, 1] = 212;
                    rainbow[206, 2] = 19;
                    rainbow[207, 0] = 253;
                    rainbow[207, 1] = 213;
                    rainbow[207, 2] = 17;
                    rainbow[208, 0] = 254;
                    rainbow[208, 1] = 216;
                    rainbow[208, 2] = 19;
                    rainbow[209, 0] = 254;
                    rainbow[209, 1] = 217;
                    rainbow[209, 2] = 25;
                    rainbow[210, 0] = 253;
                    rainbow[210, 1] = 217;
                    rainbow[210, 2] = 33;
                    rainbow[211, 0] = 255;
                    rainbow[211, 1] = 217;
                    rainbow[211, 2] = 38;
                    rainbow[212, 0] = 255;
                    rainbow[212, 1] = 218;
                    rainbow[212, 2] = 39;
                    rainbow[213, 0] = 254;
                    rainbow[213, 1] = 223;
                    rainbow[213, 2] = 37;
                    rainbow[214, 0] = 251;
                    rainbow[214, 1] = 226;
                    rainbow[214, 2] = 37;
                    rainbow[215, 0] = 249;
                    rainbow[215, 1] = 229;
                    rainbow[215, 2] = 36;
                    rainbow[216, 0] = 246;
                    rainbow[216, 1] = 232;
                    rainbow[216, 2] = 35;
                    rainbow[217, 0] = 249;
                    rainbow[217, 1] = 232;
                    rainbow[217, 2] = 41;
                    rainbow[218, 0] = 252;
                    rainbow[218, 1] = 230;
                    rainbow[218, 2] = 49;
                    rainbow[219, 0] = 255;
                    rainbow[219, 1] = 229;
                    rainbow[219, 2] = 58;
                    rainbow[220, 0] = 255;
                    rainbow[220, 1] = 229;
                    rainbow[220, 2] = 60;
                    rainbow[221, 0] = 253;
                    rainbow[221, 1] = 231;
                    rainbow[221, 2] = 60;
                    rainbow[222, 0] = 254;
                    rainbow[222, 1] = 234;
                    rainbow[222, 2] = 59;
                    rainbow[223, 0] = 252;
                    rainbow[223, 1] = 237;
                    rainbow[223, 2] = 58;
                    rainbow[224, 0] = 250;
                    rainbow[224, 1] = 238;
                    rainbow[224, 2] = 66;
                    rainbow[225, 0] = 251;
                    rainbow[225, 1] = 238;
                    rainbow[225, 2] = 74;
                    rainbow[226, 0] = 252;
                    rainbow[226, 1] = 239;
                    rainbow[226, 2] = 81;
                    rainbow[227, 0] = 250;
                    rainbow[227, 1] = 240;
                    rainbow[227, 2] = 83;
                    rainbow[228, 0] = 251;
                    rainbow[228, 1] = 240;
                    rainbow[228, 2] = 88;
                    rainbow[229, 0] = 249;
                    rainbow[229, 1] = 241;
                    rainbow[229, 2] = 94;
                    rainbow[230, 0] = 250;
                    rainbow[230, 1] = 243;
                    rainbow[230, 2] = 101;
                    rainbow[231, 0] = 249;
                    rainbow[231, 1] = 243;
                    rainbow[231, 2] = 107;
                    rainbow[232, 0] = 250;
                    rainbow[232, 1] = 243;
                    rainbow[232, 2] = 111;
                    rainbow[233, 0] = 249;
                    rainbow[233, 1] = 243;
                    rainbow[233, 2] = 119;
                    rainbow[234, 0] = 250;
                    rainbow[234, 1] = 244;
                    rainbow[234, 2] = 124;
                    rainbow[235, 0] = 250;
                    rainbow[235, 1] = 245;
                    rainbow[235, 2] = 127;
                    rainbow[236, 0] = 251;
                    rainbow[236, 1] = 245;
                    rainbow[236, 2] = 131;
                    rainbow[237, 0] = 252;
                    rainbow[237, 1] = 245;
                    rainbow[237, 2] = 138;
                    rainbow[238, 0] = 253;
                    rainbow[238, 1] = 245;
                    rainbow[238, 2] = 146;
                    rainbow[239, 0] = 252;
                    rainbow[239, 1] = 246;
                    rainbow[239, 2] = 152;
                    rainbow[240, 0] = 251;
                    rainbow[240, 1] = 248;
                    rainbow[240, 2] = 155;
                    rainbow[241, 0] = 250;
                    rainbow[241, 1] = 249;
                    rainbow[241, 2] = 157;
                    rainbow[242, 0] = 248;
                    rainbow[242, 1] = 252;
                    rainbow[242, 2] = 157;
                    rainbow[243, 0] = 247;
                    rainbow[243, 1] = 254;
                    rainbow[243, 2] = 158;
                    rainbow[244, 0] = 246;
                    rainbow[244, 1] = 255;
                    rainbow[244, 2] = 164;
                    rainbow[245, 0] = 246;
                    rainbow[245, 1] = 255;
                    rainbow[245, 2] = 174;
                    rainbow[246, 0] = 245;
                    rainbow[246, 1] = 255;
                    rainbow[246, 2] = 186;
                    rainbow[247, 0] = 245;
                    rainbow[247, 1] = 254;
                    rainbow[247, 2] = 197;
                    rainbow[248, 0] = 246;
                    rainbow[248, 1] = 254;
                    rainbow[248, 2] = 205;
                    rainbow[249, 0] = 246;
                    rainbow[249, 1] = 253;
                    rainbow[249, 2] = 209;
                    rainbow[250, 0] = 246;
                    rainbow[250, 1] = 255;
                    rainbow[250, 2] = 212;
                    rainbow[251, 0] = 247;
                    rainbow[251, 1] = 255;
                    rainbow[251, 2] = 216;
                    rainbow[252, 0] = 246;
                    rainbow[252, 1] = 255;
                    rainbow[252, 2] = 222;
                    rainbow[253, 0] = 246;
                    rainbow[253, 1] = 255;
                    rainbow[253, 2] = 231;
                    rainbow[254, 0] = 244;
                    rainbow[254, 1] = 255;
                    rainbow[254, 2] = 241;
                    // The last work row becomes result row 0, the first entry of the colors array
                    // an instance builds.
                    rainbow[255, 0] = 243;
                    rainbow[255, 1] = 253;
                    rainbow[255, 2] = 254;
                    // y counts result rows, and reading rainbow[255 - y] is the same mapping the
                    // default case uses. For example, y = 0 reads work row 255 and y = 255 reads
                    // work row 0.
                    for (int y = 0; y < 256; y++) {
                        for (int c = 0; c < 3; c++) {
                            tableArray[y, c] = rainbow[255 - y, c];
                        }
                    }
                    break;
                default: //Rainbow;
                    // Reached by the Rainbow name and by any name without its own case. It builds
                    // its table the same way as Thermal, filling a 256-row work array by hand and
                    // copying it in reverse.
                    tableArray = new byte[256, 3];
                    rainbow = new byte[256, 3];
		            // Work row 0, (176, 9, 174), ends up as result row 255, the last entry of
		            // colors.
		            rainbow[0, 0] = 176;
		            rainbow[0, 1] = 9;
		            rainbow[0, 2] = 174;
		            rainbow[1, 0] = 174;
                    rainbow[1, 1] = 9;
                    rainbow[1, 2] = 173;
                    rainbow[2, 0] = 171;
                    rainbow[2, 1] = 9;
                    rainbow[2, 2] = 173;
                    rainbow[3, 0] = 170;
                    rainbow[3, 1] = 9;
                    rainbow[3, 2] = 175;
                    rainbow[4, 0] = 166;
                    rainbow[4, 1] = 9;
                    rainbow[4, 2] = 178;
                    rainbow[5, 0] = 162;
                    rainbow[5, 1] = 9;
                    rainbow[5, 2] = 179;
                    rainbow[6, 0] = 159;
                    rainbow[6, 1] = 9;
                    rainbow[6, 2] = 179;
                    rainbow[7, 0] = 156;
                    rainbow[7, 1] = 8;
                    rainbow[7, 2] = 180;
                    rainbow[8, 0] = 148;
                    rainbow[8, 1] = 10;
                    rainbow[8, 2] = 183;
                    rainbow[9, 0] = 148;
                    rainbow[9, 1] = 10;
                    rainbow[9, 2] = 184;
                    rainbow[10, 0] = 144;
                    rainbow[10, 1] = 10;
                    rainbow[10, 2] = 185;
                    rainbow[11, 0] = 141;
                    rainbow[11, 1] = 10;
                    rainbow[11, 2] = 188;
                    rainbow[12, 0] = 138;
                    rainbow[12, 1] = 9;
                    rainbow[12, 2] = 188;
                    rainbow[13, 0] = 136;
                    rainbow[13, 1] = 8;
                    rainbow[13, 2] = 189;
                    rainbow[14, 0] = 132;
                    rainbow[14, 1] = 8;
                    rainbow[14, 2] = 190;
                    rainbow[15, 0] = 128;
                    rainbow[15, 1] = 8;
                    rainbow[15, 2] = 191;
                    rainbow[16, 0] = 124;
                    rainbow[16, 1] = 10;
                    rainbow[16, 2] = 194;
                    rainbow[17, 0] = 121;
                    rainbow[17, 1] = 10;
                    rainbow[17, 2] = 193;
                    rainbow[18, 0] = 118;
                    rainbow[18, 1] = 9;
                    rainbow[18, 2] = 196;
                    rainbow[19, 0] = 114;
                    rainbow[19, 1] = 9;
                    rainbow[19, 2] = 197;
                    rainbow[20, 0] = 111;
                    rainbow[20, 1] = 9;
                    rainbow[20, 2] = 197;
                    rainbow[21, 0] = 108;
                    rainbow[21, 1] = 9;
                    rainbow[21, 2] = 200;
                    rainbow[22, 0] = 104;
                    rainbow[22, 1] = 9;
                    rainbow[22, 2] = 201;
                    rainbow[23, 0] = 102;
                    rainbow[23, 1] = 9;
                    rainbow[23, 2] = 203;
                    rainbow[24, 0] = 97;
                    rainbow[24, 1] = 9;
                    rainbow[24, 2] = 205;
                    rainbow[25, 0] = 93;
                    rainbow[25, 1] = 10;
                    rainbow[25, 2] = 206;
                    rainbow[26, 0] = 91;
                    rainbow[26, 1] = 9;
                    rainbow[26, 2] = 207;
                    rainbow[27, 0] = 90;
                    rainbow[27, 1] = 9;
                    rainbow[27, 2] = 208;
                    rainbow[28, 0] = 86;
                    rainbow[28, 1] = 9;
                    rainbow[28, 2] = 209;
                    rainbow[29, 0] = 82;
                    rainbow[29, 1] = 9;
                    rainbow[29, 2] = 212;
                    rainbow[30, 0] = 80;
                    rainbow[30, 1] = 8;
                    rainbow[30, 2] = 212;
                    rainbow[31, 0] = 78;
                    rainbow[31, 1] = 9;
                    rainbow[31, 2] = 212;
                    rainbow[32, 0] = 72;
                    rainbow[32, 1] = 10;
                    rainbow[32, 2] = 217;
                    rainbow[33, 0] = 71;
                    rainbow[33, 1] = 9;
                    rainbow[33, 2] = 218;
                    rainbow[34, 0] = 67;
                    rainbow[34, 1] = 9;
                    rainbow[34, 2] = 218;
                    rainbow[35, 0] = 63;
                    rainbow[35, 1] = 9;
                    rainbow[35, 2] = 219;
                    rainbow[36, 0] = 59;
                    rainbow[36, 1] = 9;
                    rainbow[36, 2] = 220;
                    rainbow[37, 0] = 54;
                    rainbow[37, 1] = 10;
                    rainbow[37, 2] = 221;
                    rainbow[38, 0] = 52;
                    rainbow[38, 1] = 12;
                    rainbow[38, 2] = 223;
                    rainbow[39, 0] = 49;
                    rainbow[39, 1] = 15;
                    rainbow[39, 2] = 226;
                    rainbow[40, 0] = 46;
                    rainbow[40, 1] = 18;
                    rainbow[40, 2] = 225;
                    rainbow[41, 0] = 44;
                    rainbow[41, 1] = 18;
                    rainbow[41, 2] = 227;
                    rainbow[42, 0] = 39;
                    rainbow[42, 1] = 21;
                    rainbow[42, 2] = 227;
                    rainbow[43, 0] = 37;
                    rainbow[43, 1] = 25;
                    rainbow[43, 2] = 231;
                    rainbow[44, 0] = 35;
                    rainbow[44, 1] = 28;
                    rainbow[44, 2] = 232;
                    rainbow[45, 0] = 31;
                    rainbow[45, 1] = 29;
                    rainbow[45, 2] = 234;
                    rainbow[46, 0] = 26;
                    rainbow[46, 1] = 33;
                    rainbow[46, 2] = 237;
                    rainbow[47, 0] = 23;
                    rainbow[47, 1] = 34;
                    rainbow[47, 2] = 237;
                    rainbow[48, 0] = 16;
                    rainbow[48, 1] = 37;
                    rainbow[48, 2] = 238;
                    rainbow[49, 0] = 14;
                    rainbow[49, 1] = 42;
                    rainbow[49, 2] = 240;
                    rainbow[50, 0] = 11;
                    rainbow[50, 1] = 43;
                    rainbow[50, 2] = 242;
                    rainbow[51, 0] = 10;
                    rainbow[51, 1] = 44;
                    rainbow[51, 2] = 240;
                    rainbow[52, 0] = 8;
                    rainbow[52, 1] = 48;
                    rainbow[52, 2] = 242;
                    rainbow[53, 0] = 8;
                    rainbow[53, 1] = 51;
                    rainbow[53, 2] = 244;
                    rainbow[54, 0] = 8;
                    rainbow[54, 1] = 52;
                    rainbow[54, 2] = 245;
                    rainbow[55, 0] = 8;
                    rainbow[55, 1] = 55;
                    rainbow[55, 2] = 246;
                    rainbow[56, 0] = 10;
                    rainbow[56, 1] = 59;
                    rainbow[56, 2] = 249;
                    rainbow[57, 0] = 10;
                    rainbow[57, 1] = 61;
                    rainbow[57, 2] = 250;
                    rainbow[58, 0] = 9;
                    rainbow[58, 1] = 62;
                    rainbow[58, 2] = 252;
                    rainbow[59, 0] = 10;
                    rainbow[59, 1] = 65;
                    rainbow[59, 2] = 253;
                    rainbow[60, 0] = 10;
                    rainbow[60, 1] = 68;
                    rainbow[60, 2] = 255;
                    rainbow[61, 0] = 10;
                    rainbow[61, 1] = 70;
                    rainbow[61, 2] = 254;
                    rainbow[62, 0] = 11;
                    rainbow[62, 1] = 73;
                    rainbow[62, 2] = 254;
                    rainbow[63, 0] = 10;
                    rainbow[63, 1] = 75;
                    rainbow[63, 2] = 253;
                    // The rows keep the same three-assignment pattern. Any row left out would stay
                    // (0, 0, 0) in the output, because the work array starts zeroed.
                    rainbow[64, 0] = 8;
                    rainbow[64, 1] = 79;
                    rainbow[64, 2] = 245;
                    rainbow[65, 0] = 8;
                    rainbow[65, 1] = 82;
                    rainbow[65, 2] = 243;
                    rainbow[66, 0] = 10;
                    rainbow[66, 1] = 85;
                    rainbow[66, 2] = 239;
                    rainbow[67, 0] = 9;
                    rainbow[67, 1] = 87;
                    rainbow[67, 2] = 239;
                    rainbow[68, 0] = 9;
                    rainbow[68, 1] = 89;
                    rainbow[68, 2] = 238;
                    rainbow[69, 0] = 10;
                    rainbow[69, 1] = 92;
                    rainbow[69, 2] = 240;
                    rainbow[70, 0] = 10;
                    rainbow[70, 1] = 95;
                    rainbow[70, 2] = 240;
                    rainbow[71, 0] = 10;
                    rainbow[71, 1] = 97;
                    rainbow[71, 2] = 239;
                    rainbow[72, 0] = 9;
                    rainbow[72, 1] = 100;
                    rainbow[72, 2] = 240;
                    rainbow[73, 0] = 9;
                    rainbow[73, 1] = 103;
                    rainbow[73, 2] = 239;
                    rainbow[74, 0] = 9;
                    rainbow[74, 1] = 105;
                    rainbow[74, 2] = 241;
                    rainbow[75, 0] = 9;
                    rainbow[75, 1] = 107;
                    rainbow[75, 2] = 240;
                    rainbow[76, 0] = 9;
                    rainbow[76, 1] = 111;
                    rainbow[76, 2] = 239;
                    rainbow[77, 0] = 9;
                    rainbow[77, 1] = 112;
                    rainbow[77, 2] = 240;
                    rainbow[78, 0] = 10;
                    rainbow[78, 1] = 115;
                    rainbow[78, 2] = 240;
                    rainbow[79, 0] = 9;
                    rainbow[79, 1] = 118;
                    rainbow[79, 2] = 237;
                    rainbow[80, 0] = 9;
                    rainbow[80, 1] = 121;
                    rainbow[80, 2] = 229;
                    rainbow[81, 0] = 8;
                    rainbow[81, 1] = 124;
                    rainbow[81, 2] = 227;
                    rainbow[82, 0] = 8;
                    rainbow[82, 1] = 124;
                    rainbow[82, 2] = 223;
                    rainbow[83, 0] = 9;
                    rainbow[83, 1] = 128;
                    rainbow[83, 2] = 218;
                    rainbow[84, 0] = 9;
                    rainbow[84, 1] = 132;
                    rainbow[84, 2] = 212;
                    rainbow[85, 0] = 10;
                    rainbow[85, 1] = 134;
                    rainbow[85, 2] = 206;
                    rainbow[86, 0] = 9;
                    rainbow[86, 1] = 137;
                    rainbow[86, 2] = 202;
                    rainbow[87, 0] = 10;
                    rainbow[87, 1] = 139;
                    rainbow[87, 2] = 196;
                    rainbow[88, 0] = 9;
                    rainbow[88, 1] = 140;
                    rainbow[88, 2] = 192;
                    rainbow[89, 0] = 8;
                    rainbow[89, 1] = 144;
                    rainbow[89, 2] = 186;
                    rainbow[90, 0] = 8;
                    rainbow[90, 1] = 147;
                    rainbow[90, 2] = 180;
                    rainbow[91, 0] = 9;
                    rainbow[91, 1] = 149;
                    rainbow[91, 2] = 176;
                    rainbow[92, 0] = 9;
                    rainbow[92, 1] = 151;
                    rainbow[92, 2] = 173;
                    rainbow[93, 0] = 9;
                    rainbow[93, 1] = 155;
                    rainbow[93, 2] = 170;
                    rainbow[94, 0] = 10;
                    rainbow[94, 1] = 158;
                    rainbow[94, 2] = 162;
                    rainbow[95, 0] = 10;
                    rainbow[95, 1] = 160;
                    rainbow[95, 2] = 158;
                    rainbow[96, 0] = 7;
                    rainbow[96, 1] = 162;
                    rainbow[96, 2] = 154;
                    rainbow[97, 0] = 8;
                    rainbow[97, 1] = 165;
                    rainbow[97, 2] = 148;
                    rainbow[98, 0] = 9;
                    rainbow[98, 1] = 167;
                    rainbow[98, 2] = 144;
                    rainbow[99, 0] = 9;
                    rainbow[99, 1] = 169;
                    rainbow[99, 2] = 141;
                    rainbow[100, 0] = 9;
                    rainbow[100, 1] = 173;
                    rainbow[100, 2] = 136;
                    rainbow[101, 0] = 10;
                    rainbow[101, 1] = 176;
                    rainbow[101, 2] = 130;
                    rainbow[102, 0] = 9;
                    rainbow[102, 1] = 178;
                    rainbow[102, 2] = 123;
                    rainbow[103, 0] = 11;
                    rainbow[103, 1] = 180;
                    rainbow[103, 2] = 121;
                    rainbow[104, 0] = 9;
                    rainbow[104, 1] = 184;
                    rainbow[104, 2] = 115;
                    rainbow[105, 0] = 9;
                    rainbow[105, 1] = 187;
                    rainbow[105, 2] = 113;
                    rainbow[106, 0] = 10;
                    rainbow[106, 1] = 189;
                    rainbow[106, 2] = 107;
                    rainbow[107, 0] = 8;
                    rainbow[107, 1] = 191;
                    rainbow[107, 2] = 99;
                    rainbow[108, 0] = 9;
                    rainbow[108, 1] = 193;
                    rainbow[108, 2] = 95;
                    rainbow[109, 0] = 10;
                    rainbow[109, 1] = 195;
                    rainbow[109, 2] = 93;
                    rainbow[110, 0] = 10;
                    rainbow[110, 1] = 198;
                    rainbow[110, 2] = 86;
                    rainbow[111, 0] = 9;
                    rainbow[111, 1] = 201;
                    rainbow[111, 2] = 80;
                    rainbow[112, 0] = 8;
                    rainbow[112, 1] = 205;
                    rainbow[112, 2] = 76;
                    rainbow[113, 0] = 10;
                    rainbow[113, 1] = 208;
                    rainbow[113, 2] = 73;
                    rainbow[114, 0] = 11;
                    rainbow[114, 1] = 210;
                    rainbow[114, 2] = 67;
                    rainbow[115, 0] = 13;
                    rainbow[115, 1] = 213;
                    rainbow[115, 2] = 63;
                    rainbow[116, 0] = 19;
                    rainbow[116, 1] = 214;
                    rainbow[116, 2] = 60;
                    rainbow[117, 0] = 26;
                    rainbow[117, 1] = 216;
                    rainbow[117, 2] = 56;
                    rainbow[118, 0] = 36;
                    rainbow[118, 1] = 219;
                    rainbow[118, 2] = 49;
                    rainbow[119, 0] = 43;
                    rainbow[119, 1] = 222;
                    rainbow[119, 2] = 45;
                    rainbow[120, 0] = 49;
                    rainbow[120, 1] = 225;
                    rainbow[120, 2] = 38;
                    rainbow[121, 0] = 59;
                    rainbow[121, 1] = 229;
                    rainbow[121, 2] = 34;
                    rainbow[122, 0] = 64;
                    rainbow[122, 1] = 231;
                    rainbow[122, 2] = 30;
                    rainbow[123, 0] = 69;
                    rainbow[123, 1] = 232;
                    rainbow[123, 2] = 29;
                    rainbow[124, 0] = 77;
                    rainbow[124, 1] = 234;
                    rainbow[124, 2] = 23;
                    rainbow[125, 0] = 87;
                    rainbow[125, 1] = 237;
                    rainbow[125, 2] = 16;
                    rainbow[126, 0] = 94;
                    rainbow[126, 1] = 241;
                    rainbow[126, 2] = 12;
                    rainbow[127, 0] = 100;
                    rainbow[127, 1] = 242;
                    rainbow[127, 2] = 8;
                    // Work row 128 becomes result row 127 after the copy below, the same mapping
                    // as in the Thermal case.
                    rainbow[128, 0] = 109;
                    rainbow[128, 1] = 246;
                    rainbow[128, 2] = 6;
                    rainbow[129, 0] = 115;
                    rainbow[129, 1] = 248;
                    rainbow[129, 2] = 7;
                    rainbow[130, 0] = 123;
                    rainbow[130, 1] = 251;
                    rainbow[130, 2] = 8;
                    rainbow[131, 0] = 134;
                    rainbow[131, 1] = 254;
                    rainbow[131, 2] = 9;
                    rainbow[132, 0] = 141;
                    rainbow[132, 1] = 255;
                    rainbow[132, 2] = 9;
                    rainbow[133, 0] = 146;
                    rainbow[133, 1] = 254;
                    rainbow[133, 2] = 8;
                    rainbow[134, 0] = 153;
                    rainbow[134, 1] = 255;
                    rainbow[134, 2] = 8;
                    rainbow[135, 0] = 161;
                    rainbow[135, 1] = 255;
                    rainbow[135, 2] = 9;
                    rainbow[136, 0] = 170;
                    rainbow[136, 1] = 255;
                    rainbow[136, 2] = 9;
                    rainbow[137, 0] = 175;
                    rainbow[137, 1] = 255;
                    rainbow[137, 2] = 8;
                    rainbow[138, 0] = 185;
                    rainbow[138, 1] = 255;
                    rainbow[138, 2] = 9;
                    rainbow[139, 0] = 193;
                    rainbow[139, 1] = 255;
                    rainbow[139, 2] = 8;
                    rainbow[140, 0] = 196;
                    rainbow[140, 1] = 255;
                    rainbow[140, 2] = 7;
                    rainbow[141, 0] = 203;
                    rainbow[141, 1] = 255;
                    rainbow[141, 2] = 7;
                    rainbow[142, 0] = 213;
                    rainbow[142, 1] = 255;
                    rainbow[142, 2] = 8;
                    rainbow[143, 0] = 220;
                    rainbow[143, 1] = 254;
                    rainbow[143, 2] = 9;
                    rainbow[144, 0] = 229;
                    rainbow[144, 1] = 255;
                    rainbow[144, 2] = 8;
                    rainbow[145, 0] = 236;
                    rainbow[145, 1] = 254;
                    rainbow[145, 2] = 8;
                    rainbow[146, 0] = 244;
                    rainbow[146, 1] = 254;
                    rainbow[146, 2] = 9;
                    rainbow[147, 0] = 249;
                    rainbow[147, 1] = 255;
                    rainbow[147, 2] = 9;
                    rainbow[148, 0] = 255;
                    rainbow[148, 1] = 255;
                    rainbow[148, 2] = 9;
                    rainbow[149, 0] = 255;
                    rainbow[149, 1] = 255;
                    rainbow[149, 2] = 9;
                    rainbow[150, 0] = 254;
                    rainbow[150, 1] = 255;
                    rainbow[150, 2] = 9;
                    rainbow[151, 0] = 254;
                    rainbow[151, 1] = 255;
                    rainbow[151, 2] = 9;
                    rainbow[152, 0] = 255;
                    rainbow[152, 1] = 254;
                    rainbow[152, 2] = 9;
                    rainbow[153, 0] = 255;
                    rainbow[153, 1] = 254;
                    rainbow[153, 2] = 9;
                    rainbow[154, 0] = 255;
                    rainbow[154, 1] = 254;
                    rainbow[154, 2] = 9;
                    rainbow[155, 0] = 255;
                    rainbow[155, 1] = 254;
                    rainbow[155, 2] = 9;
                    rainbow[156, 0] = 255;
                    rainbow[156, 1] = 253;
                    rainbow[156, 2] = 8;
                    rainbow[157, 0] = 255;
                    rainbow[157, 1] = 250;
                    rainbow[157, 2] = 8;
                    rainbow[158, 0] = 255;
                    rainbow[158, 1] = 248;
                    rainbow[158, 2] = 9;
                    rainbow[159, 0] = 255;
                    rainbow[159, 1] = 245;
                    rainbow[159, 2] = 7;
                    rainbow[160, 0] = 255;
                    rainbow[160, 1] = 243;
                    rainbow[160, 2] = 11;
                    rainbow[161, 0] = 255;
                    rainbow[161, 1] = 241;
                    rainbow[161, 2] = 10;
                    rainbow[162, 0] = 255;
                    rainbow[162, 1] = 238;
                    rainbow[162, 2] = 10;
                    rainbow[163, 0] = 255;
                    rainbow[163, 1] = 236;
                    rainbow[163, 2] = 10;
                    rainbow[164, 0] = 255;
                    rainbow[164, 1] = 234;
                    rainbow[164, 2] = 9;
                    rainbow[165, 0] = 255;
                    rainbow[165, 1] = 232;
                    rainbow[165, 2] = 10;
                    rainbow[166, 0] = 255;
                    rainbow[166, 1] = 229;
                    rainbow[166, 2] = 10;
                    rainbow[167, 0] = 253;
                    rainbow[167, 1] = 227;
                    rainbow[167, 2] = 8;
                    rainbow[168, 0] = 254;
                    rainbow[168, 1] = 223;
                    rainbow[168, 2] = 10;
                    rainbow[169, 0] = 255;
                    rainbow[169, 1] = 221;
                    rainbow[169, 2] = 9;
                    rainbow[170, 0] = 255;
                    rainbow[170, 1] = 218;
                    rainbow[170, 2] = 9;
                    rainbow[171, 0] = 254;
                    rainbow[171, 1] = 216;
                    rainbow[171, 2] = 9;
                    rainbow[172, 0] = 254;
                    rainbow[172, 1] = 213;
                    rainbow[172, 2] = 9;
                    rainbow[173, 0] = 255;
                    rainbow[173, 1] = 210;
                    rainbow[173, 2] = 10;
                    rainbow[174, 0] = 255;
                    rainbow[174, 1] = 208;
                    rainbow[174, 2] = 10;
                    rainbow[175, 0] = 255;
                    rainbow[175, 1] = 207;
                    rainbow[175, 2] = 9;
                    rainbow[176, 0] = 255;
                    rainbow[176, 1] = 203;
                    rainbow[176, 2] = 9;
                    rainbow[177, 0] = 255;
                    rainbow[177, 1] = 201;
                    rainbow[177, 2] = 10;
                    rainbow[178, 0] = 255;
                    rainbow[178, 1] = 198;
                    rainbow[178, 2] = 10;
                    rainbow[179, 0] = 255;
                    rainbow[179, 1] = 195;
                    rainbow[179, 2] = 9;
                    rainbow[180, 0] = 255;
                    rainbow[180, 1] = 192;
                    rainbow[180, 2] = 7;
                    rainbow[181, 0] = 255;
                    rainbow[181, 1] = 191;
                    rainbow[181, 2] = 8;
                    rainbow[182, 0] = 254;
                    rainbow[182, 1] = 189;
                    rainbow[182, 2] = 9;
                    rainbow[183, 0] = 255;
                    rainbow[183, 1] = 187;
                    rainbow[183, 2] = 8;
                    rainbow[184, 0] = 255;
                    rainbow[184, 1] = 183;
                    rainbow[184, 2] = 10;
                    rainbow[185, 0] = 255;
                    rainbow[185, 1] = 180;
                    rainbow[185, 2] = 9;
                    rainbow[186, 0] = 255;
                    rainbow[186, 1] = 178;
                    rainbow[186, 2] = 10;
                    rainbow[187, 0] = 255;
                    rainbow[187, 1] = 173;
                    rainbow[187, 2] = 9;
                    rainbow[188, 0] = 255;
                    rainbow[188, 1] = 173;
                    rainbow[188, 2] = 9;
                    rainbow[189, 0] = 255;
                    rainbow[189, 1] = 171;
                    rainbow[189, 2] = 10;
                    rainbow[190, 0] = 255;
                    rainbow[190, 1] = 168;
                    rainbow[190, 2] = 9;
                    rainbow[191, 0] = 255;
                    rainbow[191, 1] = 165;
                    rainbow[191, 2] = 9;
                    rainbow[192, 0] = 254;
                    rainbow[192, 1] = 164;
                    rainbow[192, 2] = 8;
                    rainbow[193, 0] = 255;
                    rainbow[193, 1] = 162;
                    rainbow[193, 2] = 9;
                    rainbow[194, 0] = 254;
                    rainbow[194, 1] = 158;
                    rainbow[194, 2] = 9;
                    rainbow[195, 0] = 255;
                    rainbow[195, 1] = 156;
                    rainbow[195, 2] = 10;
                    rainbow[196, 0] = 254;
                    rainbow[196, 1] = 154;
                    rainbow[196, 2] = 8;
                    rainbow[197, 0] = 255;
                    rainbow[197, 1] = 150;
                    rainbow[197, 2] = 7;
                    rainbow[198, 0] = 255;
                    rainbow[198, 1] = 148;
                    rainbow[198, 2] = 8;
                    rainbow[199, 0] = 255;
                    rainbow[199, 1] = 145;
                    rainbow[199, 2] = 8;
                    rainbow[200, 0] = 255;
                    rainbow[200, 1] = 142;
                    rainbow[200, 2] = 10;
                    rainbow[201, 0] = 254;
                    rainbow[201, 1] = 140;
                    rainbow[201, 2] = 8;
                    rainbow[202, 0] = 255;
                    rainbow[202, 1] = 139;
                    rainbow[202, 2] = 10;
                    rainbow[203, 0] = 255;
                    rainbow[203, 1] = 136;
                    rainbow[203, 2] = 10;
                    rainbow[204, 0] = 254;
                    rainbow[204, 1] = 132;
                    rainbow[204, 2] = 9;
                    rainbow[205, 0] = 255;
                    rainbow[205, 1] = 131;
                    rainbow[205, 2] = 9;
                    rainbow[206, 0] = 255;
                    rainbow[206, 1] = 129;
                    rainbow[206, 2] = 9;
                    rainbow[207, 0] = 255;
                    rainbow[207, 1] = 126;
                    rainbow[207, 2] = 7;
                    rainbow[208, 0] = 255;
                    rainbow[208, 1] = 122;
                    rainbow[208, 2] = 9;
                    rainbow[209, 0] = 255;
                    rainbow[209, 1] = 121;
                    rainbow[209, 2] = 10;
                    rainbow[210, 0] = 254;
                    rainbow[210, 1] = 118;
                    rainbow[210, 2] = 10;
                    rainbow[211, 0] = 255;
                    rainbow[211, 1] = 114;
                    rainbow[211, 2] = 9;
                    rainbow[212, 0] = 255;
                    rainbow[212, 1] = 112;
                    rainbow[212, 2] = 10;
                    rainbow[213, 0] = 255;
                    rainbow[213, 1] = 110;
                    rainbow[213, 2] = 11;
                    rainbow[214, 0] = 255;
                    rainbow[214, 1] = 107;
                    rainbow[214, 2] = 11;
                    rainbow[215, 0] = 255;
                    rainbow[215, 1] = 105;
                    rainbow[215, 2] = 10;
                    rainbow[216, 0] = 255;
                    rainbow[216, 1] = 103;
                    rainbow[216, 2] = 9;
                    rainbow[217, 0] = 255;
                    rainbow[217, 1] = 100;
                    rainbow[217, 2] = 8;
                    rainbow[218, 0] = 255;
                    rainbow[218, 1] = 98;
                    rainbow[218, 2] = 9;
                    rainbow[219, 0] = 255;
                    rainbow[219, 1] = 96;
                    rainbow[219, 2] = 10;
                    rainbow[220, 0] = 255;
                    rainbow[220, 1] = 91;
                    rainbow[220, 2] = 9;
                    rainbow[221, 0] = 255;
                    rainbow[221, 1] = 89;
                    rainbow[221, 2] = 8;
                    rainbow[222, 0] = 255;
                    rainbow[222, 1] = 87;
                    rainbow[222, 2] = 9;
                    rainbow[223, 0] = 255;
                    rainbow[223, 1] = 86;
                    rainbow[223, 2] = 9;
                    rainbow[224, 0] = 255;
                    rainbow[224, 1] = 83;
                    rainbow[224, 2] = 11;
                    rainbow[225, 0] = 255;
                    rainbow[225, 1] = 81;
                    rainbow[225, 2] = 10;
                    rainbow[226, 0] = 255;
                    rainbow[226, 1] = 78;
                    rainbow[226, 2] = 10;
                    rainbow[227, 0] = 254;
                    rainbow[227, 1] = 75;
                    rainbow[227, 2] = 9;
                    rainbow[228, 0] = 255;
                    rainbow[228, 1] = 73;
                    rainbow[228, 2] = 10;
                    rainbow[229, 0] = 255;
                    rainbow[229, 1] = 71;
                    rainbow[229, 2] = 9;
                    rainbow[230, 0] = 255;
                    rainbow[230, 1] = 69;
                    rainbow[230, 2] = 10;
                    rainbow[231, 0] = 253;
                    rainbow[231, 1] = 67;
                    rainbow[231, 2] = 8;
                    rainbow[232, 0] = 255;
                    rainbow[232, 1] = 62;
                    rainbow[232, 2] = 9;
                    rainbow[233, 0] = 255;
                    rainbow[233, 1] = 61;
                    rainbow[233, 2] = 10;
                    rainbow[234, 0] = 253;
                    rainbow[234, 1] = 58;
                    rainbow[234, 2] = 10;
                    rainbow[235, 0] = 250;
                    rainbow[235, 1] = 55;
                    rainbow[235, 2] = 9;
                    rainbow[236, 0] = 245;
                    rainbow[236, 1] = 52;
                    rainbow[236, 2] = 9;
                    rainbow[237, 0] = 242;
                    rainbow[237, 1] = 51;
                    rainbow[237, 2] = 9;
                    rainbow[238, 0] = 238;
                    rainbow[238, 1] = 46;
                    rainbow[238, 2] = 9;
                    rainbow[239, 0] = 237;
                    rainbow[239, 1] = 45;
                    rainbow[239, 2] = 9;
                    rainbow[240, 0] = 233;
                    rainbow[240, 1] = 43;
                    rainbow[240, 2] = 9;
                    rainbow[241, 0] = 229;
                    rainbow[241, 1] = 40;
                    rainbow[241, 2] = 10;
                    rainbow[242, 0] = 225;
                    rainbow[242, 1] = 37;
                    rainbow[242, 2] = 8;
                    rainbow[243, 0] = 223;
                    rainbow[243, 1] = 35;
                    rainbow[243, 2] = 8;
                    rainbow[244, 0] = 219;
                    rainbow[244, 1] = 33;
                    rainbow[244, 2] = 8;
                    rainbow[245, 0] = 215;
                    rainbow[245, 1] = 30;
                    rainbow[245, 2] = 9;
                    rainbow[246, 0] = 213;
                    rainbow[246, 1] = 28;
                    rainbow[246, 2] = 8;
                    rainbow[247, 0] = 212;
                    rainbow[247, 1] = 27;
                    rainbow[247, 2] = 9;
                    rainbow[248, 0] = 208;
                    rainbow[248, 1] = 22;
                    rainbow[248, 2] = 10;
                    rainbow[249, 0] = 204;
                    rainbow[249, 1] = 20;
                    rainbow[249, 2] = 10;
                    rainbow[250, 0] = 200;
                    rainbow[250, 1] = 17;
                    rainbow[250, 2] = 9;
                    rainbow[251, 0] = 197;
                    rainbow[251, 1] = 14;
                    rainbow[251, 2] = 10;
                    rainbow[252, 0] = 193;
                    rainbow[252, 1] = 11;
                    rainbow[252, 2] = 8;
                    rainbow[253, 0] = 189;
                    rainbow[253, 1] = 9;
                    rainbow[253, 2] = 8;
                    rainbow[254, 0] = 187;
                    rainbow[254, 1] = 9;
                    rainbow[254, 2] = 9;
                    // The final work row goes to result row 0.
                    rainbow[255, 0] = 184;
                    rainbow[255, 1] = 8;
                    rainbow[255, 2] = 10;
                    // Writes work row r into result row 255 - r: row = 0 fills row 255, row = 100
                    // fills row 155 and row = 255 fills row 0.
                    for (int row = 0; row < 256; row++) {
                        for (int c = 0; c < 3; c++) {
                            tableArray[255 - row, c] = rainbow[row, c];
                        }
                    }
                    break;
            }

            // Every case, default included, assigns tableArray, which C# requires before the value
            // can be returned. The caller receives a newly allocated table each time.
            return tableArray;
        }
        #endregion
    }
}
