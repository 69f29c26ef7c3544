/*
 * Turns enum values into short display strings for math text: Greek letters and symbols, operators
 * padded with thin spaces, and text followed by an accent mark. Each Get overload switches on its
 * enum and starts from an empty string, so a value without a case yields "". The class holds no
 * state: its constructor does nothing and every lookup is static.
 */
using Theta;

namespace Theta
{
    public class clsSpecialCharacters
    {
        public clsSpecialCharacters()
        {

        }

        /// <summary>
        /// Returns a one-character string; phi1 and phi2 are two different code points for phi, 'ϕ'
        /// and 'φ', which fonts may draw differently.
        /// </summary>
        public static string Get(GreekLetter letter)
        {
            string symbol = "";

            switch (letter)
            {
                case GreekLetter.beta:

                    symbol = string.Format("{0}", 'β');
                    break;
                case GreekLetter.lambda:

                    symbol = string.Format("{0}", 'λ');
                    break;
                case GreekLetter.mu:

                    symbol = string.Format("{0}", 'μ');
                    break;
                case GreekLetter.nu:

                    symbol = string.Format("{0}", 'ν');
                    break;
                case GreekLetter.pi:

                    symbol = string.Format("{0}", 'π');
                    break;
                case GreekLetter.phi1:

                    symbol = string.Format("{0}", 'ϕ');
                    break;
                case GreekLetter.phi2:

                    symbol = string.Format("{0}", 'φ');
                    break;
                case GreekLetter.rho:

                    symbol = string.Format("{0}", 'ρ');
                    break;
                case GreekLetter.theta:

                    symbol = string.Format("{0}", 'θ');
                    break;
            }

            return symbol;
        }

        /// <summary>
        /// The operator variants pad the sign with a thin space (U+2009) on each side, and the
        /// HalfSpace variants put one thin space after the comma or semicolon. minusSign is the
        /// Unicode minus '−', not the ASCII hyphen.
        /// </summary>
        public static string Get(MathSymbol symbol)
        {
            string str = "";

            switch (symbol)
            {
                case MathSymbol.commaHalfSpace:

                    str = string.Format(",{0}", '\u2009');
                    break;
                case MathSymbol.degree:

                    str = string.Format("{0}", '°');
                    break;
                case MathSymbol.equalSignOperator:

                    // "{0}={0}" reuses the single argument on both sides of '='.
                    str = string.Format("{0}={0}", '\u2009');
                    break;
                case MathSymbol.ellipsisHorizontal:

                    str = string.Format("{0}", '…');
                    break;
                case MathSymbol.ellipsisVertical:

                    str = string.Format("{0}", '⋮');
                    break;
                case MathSymbol.ii:

                    str = string.Format("{0}", 'ⅈ');
                    break;
                case MathSymbol.infinity:
 
                    str = string.Format("{0}", '∞');
                    break;
                case MathSymbol.integralSign:

                    str = string.Format("{0}", '∫');
                    break;
                case MathSymbol.minusSign:

                    str = string.Format("{0}", '−');
                    break;
                case MathSymbol.minusSignOperator:

                    str = string.Format("{0}{1}{2}", '\u2009', '−', '\u2009');
                    break;
                case MathSymbol.multiplicationSign:

                    str = string.Format("{0}", '×');
                    break;
                case MathSymbol.plusMinusSign:

                    str = string.Format("{0}", '±');
                    break;
                case MathSymbol.plusMinusSignOperator:

                    str = string.Format("{0}{1}{2}", '\u2009', '±', '\u2009');
                    break;
                case MathSymbol.plusSignOperator:

                    str = string.Format("{0}+{0}", '\u2009');
                    break;
                case MathSymbol.semicolonHalfSpace:

                    str = string.Format(";{0}", '\u2009');
                    break;
            }

            return str;
        }

        /// <summary>
        /// Appends a mark after text. Most marks are combining characters that render over the last
        /// character of text, so Get("x", MathAccent.hat) shows an x with a hat. prime and
        /// doublePrime are spacing characters placed after it. An accent without a case returns ""
        /// rather than text.
        /// </summary>
        public static string Get(string text, MathAccent accentMark)
        {
            string str = "";

            switch (accentMark)
            {
                case MathAccent.caron:

                    str = text + '\u030C';
                    break;
                case MathAccent.dotAbove:

                    str = text + '\u0307';
                    break;
                case MathAccent.doubleDotAbove:

                    str = text + '\u0308';
                    break;
                case MathAccent.doublePrime:

                    str = text + 'ʺ';
                    break;
                case MathAccent.overbar:

                    str = text + '\u0305';
                    break;
                case MathAccent.prime:

                    str = text + 'ʹ';
                    break;
                case MathAccent.tilde:

                    str = text + '\u0303';
                    break;
                case MathAccent.hat:

                    str = text + '\u0302';
                    break;
                case MathAccent.acute:

                    str = text + '\u0301';
                    break;
                case MathAccent.grave:

                    str = text + '\u0300';
                    break;
                case MathAccent.breve:
                    str = text + '\u0306';
                    break;
                case MathAccent.doubleBar:

                    str = text + '\u033F';
                    break;
                case MathAccent.asterikAbove:

                    // A space and a thin space come before the combining mark, so the mark sits
                    // over the thin space after text rather than over its last character.
                    str = text + ' ' + '\u2009' + '\u20F0';
                    break;

            }

            return str;
        }

        /// <summary>
        /// Only Zbar has a case; any other value returns "".
        /// </summary>
        public static string Get(LatinExtended letter)
        {
            string str = "";

            switch (letter)
            {
                case LatinExtended.Zbar:

                    str = string.Format("{0}", '\u01B5');
                    break;
            }

            return str;
        }

    }
}
