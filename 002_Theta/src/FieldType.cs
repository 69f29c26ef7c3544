namespace Theta 
{
    /// <summary>
    /// FieldType: details what a 'field' definition will describe
    /// </summary>
    public enum FieldType
    {
        /// <summary>
        /// the angular field description is in object space
        /// </summary>
        ObjectAngle,

        /// <summary>
        /// the linear field description is a height in the object plane
        /// </summary>
        ObjectHeight,

        /// <summary>
        /// the linear field description is a paraxial image height
        /// </summary>
        ParaxialImageHeight,

        /// <summary>
        /// the linear field description is a real (ray traced intercept) image height
        /// </summary>
        RealImageHeight,

        /// <summary>
        /// the angular field description is in paraxial image space
        /// </summary>
        ParaxialImageAngle
    }
}
