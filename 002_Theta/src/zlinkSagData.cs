/*
 * Holds a sag and an alternate sag, both 0 on creation, plus a factory that builds an array of
 * ready instances.
 */
using System;

namespace Theta
{
    public class zlinkSagData
    {
        double sag;
        double alternateSag;

        public zlinkSagData()
        {
            this.sag = 0.0;
            this.alternateSag = 0.0;
        }

        public double Sag
        {
            get{return this.sag;}
            set{this.sag = value;}
        }

        public double AlternateSag
        {
            get{return this.alternateSag;}
            set{this.alternateSag = value;}
        }

        /// <summary>
        /// Fills every slot with its own new instance, so callers can set Sag on arr[i] right away
        /// instead of finding null entries; num 0 returns an empty array.
        /// </summary>
        public static zlinkSagData[] NewInitArray(UInt64 num) // initialise arrays with default values!
        {
            zlinkSagData[] arr = new zlinkSagData[num];
            for (UInt64 i = 0; i < num; i++)
            {
                arr[i] = new zlinkSagData();
            }
            return arr; //return array
        }
    }

}
