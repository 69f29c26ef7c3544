/*
 * Names nine Greek-letter symbols, with phi split into two separate variants.
 */
namespace Theta
{
    public enum GreekLetter { beta, phi1, phi2, lambda, mu, nu, pi, rho, theta }
}
