/*
 * Groups the settings of a Shack-Hartmann setup: a lenslet array, a camera sensor, relay
 * magnifications for each axis and a wavelength in microns. The constructor fills every field, and
 * paired properties read or replace them later.
 */
using System.Numerics;

namespace Theta
{
    public class clsShackHartmannInfo
    {
        private clsLensletArray lenslet;
        private clsCameraSensor camera;
        private double wavelength_um;
        private double xAfocalMag;
        private double yAfocalMag;

        /// <summary>
        /// Arguments are stored unchanged, with no checks, so null parts or zero or negative values
        /// are accepted.
        /// </summary>
        public clsShackHartmannInfo(clsLensletArray LensletArray, clsCameraSensor CameraSensor, double xRelayMagnification, double yRelayMagnification, double lambda_microns)
        {
            lenslet = LensletArray;
            camera = CameraSensor;
            // The x and y magnifications are kept apart, so the two axes may differ.
            xAfocalMag = xRelayMagnification;
            yAfocalMag = yRelayMagnification;
            wavelength_um = lambda_microns;
        }

        public clsLensletArray Lenslet
        {
            get { return lenslet; }
            set { lenslet = value; }
        }

        public clsCameraSensor Camera
        {
            get { return camera; }
            set { camera = value; }
        }

        public double XAfocalMag
        {
            get { return xAfocalMag; }
            set { xAfocalMag = value; }
        }

        public double YAfocalMag
        {
            get { return yAfocalMag; }
            set { yAfocalMag = value; }
        }

        /// <summary>
        /// Any value set here is taken as microns; no unit conversion or check is applied.
        /// </summary>
        public double Wavelength_um
        {
            get { return wavelength_um; }
            set { wavelength_um = value; }
        }
    }
}
