/*
 * A delegate type for any function that takes one double and returns a double.
 */
namespace Theta
{
    public delegate double FunctionOfOneVariable(double x);
}
