using System;
using System.Collections.Generic;

namespace Theta
{
    /// <summary>
    /// Describes a collection of fields for an <c>clsOpticalSystem2</c> object.
    /// </summary>
    public class clsFieldGroup
    {
        #region Private Variables
        private List<clsPoint2D> fields;
        private List<double> weights;
        private FieldType type;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new <c>clsFieldGroup</c> object.
        /// </summary>
        /// <param name="fieldType"><c>FieldType</c> value of field group.</param>
        public clsFieldGroup(FieldType fieldType)
        {
            type = fieldType;
            fields = new List<clsPoint2D>();
            weights = new List<double>();
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets the <c>List<clsPoint2D></c> containing the fields for the optical system.
        /// </summary>
        public List<clsPoint2D> Fields
        {
            get { return fields; }
            set { fields = value; }
        }

        /// <summary>
        /// Gets or sets the <c>List<double></c> containing the fields weights for the optical system.
        /// </summary>
        public List<double> Weights
        {
            get { return weights; }
            set { weights = value; }
        }

        /// <summary>
        /// Gets or sets the <c>FieldType</c> for the fields in this group.
        /// </summary>
        public FieldType Type
        {
            get { return type; }
            set { type = value; }
        }

        /// <summary>
        /// Largest radial field magnitude, used to normalise field coordinates. It returns 1 when
        /// there are no fields or all are on axis, so division by it never hits zero.
        /// </summary>
        public double MaxField
        {
            get
            {
                double MaxField = 0;

                for (int i = 0; i < fields.Count; i++)
                {
                    if (Math.Sqrt(fields[i].X * fields[i].X + fields[i].Y * fields[i].Y) >=
                        MaxField)
                    {
                        MaxField = Math.Sqrt(fields[i].X * fields[i].X + fields[i].Y * fields[i].Y);
                    }
                }
                if (MaxField == 0)
                {
                    return 1;
                }
                else
                {
                    return MaxField;
                }
            }
        }
        #endregion

        public string GetFieldLabel(int fieldNumber)
        {
            string fieldLabel = "";
            switch (type)
            {
                case FieldType.ObjectAngle:
                    // Angle labels use two decimals; both coordinates get the degree sign.
                    fieldLabel = String.Format("({0:f2}{1}, {2:f2}{1})", fields[fieldNumber].X, '°', fields[fieldNumber].Y);
                    break;
                case FieldType.ObjectHeight:
                    fieldLabel = String.Format("({0:f6}{1}, {2:f6}{1})", fields[fieldNumber].X, '°', fields[fieldNumber].Y);
                    break;
            }
            return fieldLabel;
        }

        /// <summary>
        /// Finds the field whose normalised coordinates exactly equal (hx, hy), using exact
        /// floating-point equality. With duplicates the last match wins, and -1 means no match.
        /// MaxField is recomputed on every comparison.
        /// </summary>
        public int GetFieldNumber(double hx, double hy)
        {
            int fieldNumber = -1;
            for (int i = 0; i < fields.Count; i++)
            {
                if (hx == fields[i].X / MaxField && hy == fields[i].Y / MaxField)
                {
                    fieldNumber = i;
                }
            }
            return fieldNumber;
        }
    }
}
