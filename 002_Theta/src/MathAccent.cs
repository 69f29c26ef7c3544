namespace Theta
{
    /// <summary>
    /// MathAccent: enumeration of strings used by LaTeX to display math accents above another symbol
    /// </summary>
    public enum MathAccent { acute, asterikAbove, breve, caron, dotAbove, doubleBar, doubleDotAbove, doublePrime, grave, hat, overbar, prime, tilde }
}
