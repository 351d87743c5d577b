/*
 * Holds one vehicle type's randomly drawn parameters, which Main writes out as a vType.
 */
namespace RouFileGenerator
{
    public class CarType
    {
        public int length;
        public double maxSpeed;
        public double acceleration;
        public double deceleration;
        public double speedDev;
        public double sigma;
    }
}
