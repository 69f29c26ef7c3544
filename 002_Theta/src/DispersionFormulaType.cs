namespace Theta 
{
    /// <summary>
    /// DispersionFormulaType
    /// </summary>
    public enum DispersionFormulaType
    {
        /// <summary>
        /// dry air
        /// </summary>
        Air,

        /// <summary>
        /// Cauchy formula (linear with 1/λ²)
        /// </summary>
        Cauchy,

        /// <summary>
        /// CauchyWithAccommodation
        /// </summary>
        CauchyWithAccommodation,

        /// <summary>
        /// ModifiedCauchy
        /// </summary>
        ModifiedCauchy,

        /// <summary>
        /// Conrady formula
        /// </summary>
        Conrady,

        /// <summary>
        /// Extended formula
        /// </summary>
        Extended,

        /// <summary>
        /// second version of extended formula
        /// </summary>
        Extended2,

        /// <summary>
        /// Handbook of Optics 1
        /// </summary>
        HandbookOfOptics1,

        /// <summary>
        /// Handbook of Optics 2
        /// </summary>
        HandbookOfOptics2,

        /// <summary>
        /// Sellmeier 1
        /// </summary>
        Sellmeier1,

        /// <summary>
        /// the 2nd version of Sellmeier's formula
        /// </summary>
        Sellmeier2,

        /// <summary>
        /// the 3rd version of Sellmeier's formula
        /// </summary>
        Sellmeier3,

        /// <summary>
        /// the 4th version of Sellmeier's formula
        /// </summary>
        Sellmeier4,

        /// <summary>
        /// the 5th version of Sellmeier's formula
        /// </summary>
        Sellmeier5,

        /// <summary>
        /// the 6th version of Sellmeier's formula
        /// </summary>
        Sellmeier6,

        /// <summary>
        /// the 7th version of Sellmeier's formula
        /// </summary>
        Sellmeier7,

        /// <summary>
        /// Schott
        /// </summary>
        Schott,

        /// <summary>
        /// Herzberger formula
        /// </summary>
        Herzberger,

        /// <summary>
        /// the Index/Abbe Model
        /// </summary>
        IndexAbbeModel,

        /// <summary>
        /// no dispersion formula
        /// </summary>
        None,
    }
}
