namespace Theta
{
    /// <summary>
    /// JSONElementType
    /// </summary>
    public enum JSONElementType { 
        
        /// <summary>
        /// Array
        /// </summary>
        Array, 
        
        /// <summary>
        /// Section
        /// </summary>
        Section, 
        
        /// <summary>
        /// Value
        /// </summary>
        Value 
    };
}
