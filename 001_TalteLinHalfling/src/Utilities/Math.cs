using System;
using TalteLin.Halfling.Geometry;

namespace TalteLin.Halfling.Utilities
{
    /// <summary>
    /// A utilities class with static functions that are used often
    /// in video game developing with screen coodinate data.
    /// Objects of this class may not be created.
    /// </summary>
    /// <any_platform />
    public sealed class Math
    {
        private Math()
        {
            // The private constructor throws, so no instance can ever be created, even by
            // reflection.
            throw new HalflingException(this, "Objects of type Math may not be created.\nThis code should never be reached.");
        }

        /// <summary>
        /// This function is used to calculate the angle of the line going from the first point
        /// to the second point, measured from the positive Y axis towards the positive X axis.
        /// </summary>
        /// <param name="p1">The center location considered the tail/blunt end of the angle that is being calculated. </param>
        /// <param name="p2">The point the line goes to.</param>
        /// <returns>The angle in radians, between -pi/2 and 3pi/2.</returns>
        public static Angle PointsToAngle(System.Drawing.PointF p1, System.Drawing.PointF p2)
        {
            // This covers vertical lines. Straight down (+Y) is 0, straight up is pi, and p1 equal
            // to p2 also gives 0.
            if (p1.X == p2.X)
            {
                if (p1.Y <= p2.Y)
                    return 0;
                return (Angle)System.Math.PI;
            }
            else if (p1.Y == p2.Y)
            {
                if (p1.X < p2.X)
                    return (Angle)(System.Math.PI / 2);
                else if (p1.X > p2.X)
                    return (Angle)(System.Math.PI * 3 / 2);
                // This is reached only when the points are equal, which the first branch already
                // handles.
                return 0;
            }
            else if (p2.X > p1.X && p2.Y > p1.Y)
            {
                // Between +Y and +X the result is 0 to pi/2. For example, (0,0) to (1,1) gives
                // pi/4.
                return (Angle)System.Math.Atan((double)((p2.X-p1.X) / (p2.Y-p1.Y)));
            }
            else if (p2.X > p1.X && p2.Y < p1.Y)
            {
                // With +X and -Y the result is pi/2 to pi. For example, (0,0) to (1,-1) gives
                // 3pi/4.
                return (Angle)(-System.Math.Atan((double)((p2.X-p1.X) / (p1.Y-p2.Y))) + System.Math.PI);
            }
            else if (p2.X < p1.X && p2.Y < p1.Y)
            {
                // With -X and -Y the result is pi to 3pi/2.
                return (Angle)(System.Math.Atan((double)((p1.X-p2.X) / (p1.Y-p2.Y))) + System.Math.PI);
            }
            else if (p2.X < p1.X && p2.Y > p1.Y)
            {
                // With -X and +Y the result is negative, between -pi/2 and 0, not near 2pi.
                return (Angle)(-(System.Math.Atan((double)((p1.X-p2.X) / (p2.Y-p1.Y)))));
            }
            // Reached only when a coordinate is NaN, since every comparison then fails.
            throw new HalflingException("Unable to calculate angle.");
        }
        /// <summary>
        /// Calculates the auclidean distance between two points.
        /// </summary>
        /// <param name="p1">The first point</param>
        /// <param name="p2">The second point</param>
        /// <returns>The auclidean distance between p1 and p2</returns>
        public static double PointsToLength(System.Drawing.PointF p1, System.Drawing.PointF p2)
        {
            // The squares are summed in float and widened to double only for Sqrt. For example,
            // (0,0) to (3,4) gives 5.
            return System.Math.Sqrt((p1.X - p2.X)*(p1.X - p2.X)+(p1.Y-p2.Y)*(p1.Y-p2.Y));
        }
        
    }
}
