/*
 * Names fifteen math symbols, some with separate operator forms such as minusSignOperator beside
 * minusSign.
 */
namespace Theta
{
    public enum MathSymbol { commaHalfSpace, degree, equalSignOperator, ellipsisHorizontal, ellipsisVertical, ii, infinity, integralSign,
        minusSign, minusSignOperator, multiplicationSign, plusMinusSign, plusMinusSignOperator, plusSignOperator, semicolonHalfSpace }
}
