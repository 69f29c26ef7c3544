namespace Theta
{
    public class clsApertureStop
    {
        clsAperture stopAperture;
        int stopIndex;
        ApertureStopType type;
        double targetValue;

        /// <summary>
        /// Only the marginal-ray stop types get a default target, equal to the aperture's full
        /// diameter (twice the semi-diameter). Other types leave it at 0 until it is set.
        /// </summary>
        public clsApertureStop(clsAperture aperture, int stopSurface, ApertureStopType stopType)
        {

            stopAperture = aperture;
            stopIndex = stopSurface;
            type = stopType;

            switch (type)
            {
                case ApertureStopType.EntrancePupil:
                case ApertureStopType.PhysicalStop:
                case ApertureStopType.variableMarginalRay:
                case ApertureStopType.fixedMarginalRay:
                    targetValue = 2.0 * aperture.SemiDiameter;
                    break;
            }

        }

        public clsAperture StopAperture
        {
            get
            {
                return stopAperture;
            }
            set
            {
                this.stopAperture = value;
            }
        }
        public int StopIndex
        {
            get
            {
                return stopIndex;
            }
            set
            {
                this.stopIndex = value;
            }
        }
        public double TargetValue
        {
            get
            {
                return targetValue;
            }
            set
            {
                this.targetValue = value;
            }
        }
        public ApertureStopType Type
        {
            get
            {
                return type;
            }
            set
            {
                this.type = value;
            }
        }

    }
}
