/*
 * Allocation-free stand-ins for the Mathf and Vector helpers the gameplay scripts call every frame.
 * They work on the components directly; Lerp and GetNormalize also serve as extension methods.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public static class FastImplementations
    {
        public static float Abs(float value)
        {
            return value < 0f ? -value : value;
        }

        public static float Min(float a, float b)
        {
            return a < b ? a : b;
        }

        public static float Clamp(float value, float min, float max)
        {
            if (value < min)
            {
                return min;
            }
            return value > max ? max : value;
        }

        public static int Clamp(int value, int min, int max)
        {
            if (value < min)
            {
                return min;
            }
            return value > max ? max : value;
        }

        /// <summary>
        /// Linear interpolation from a to b, with t clamped to [0, 1].
        /// </summary>
        public static float Lerp(this float a, float b, float t)
        {
            return a + (b - a) * Clamp(t, 0f, 1f);
        }

        public static Vector2 V2Lerp(Vector2 a, Vector2 b, float t)
        {
            t = Clamp(t, 0f, 1f);
            return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
        }

        public static Vector3 V3Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Clamp(t, 0f, 1f);
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        public static float Dot(Vector3 a, Vector3 b)
        {
            return a.x * b.x + a.y * b.y + a.z * b.z;
        }

        public static float Distance(Vector3 a, Vector3 b)
        {
            float x = a.x - b.x;
            float y = a.y - b.y;
            float z = a.z - b.z;
            return (float)System.Math.Sqrt(x * x + y * y + z * z);
        }

        /// <summary>
        /// True when the squared distance between a and b is below epsilon.
        /// </summary>
        public static bool Equal(Vector3 a, Vector3 b, float epsilon)
        {
            float x = a.x - b.x;
            float y = a.y - b.y;
            float z = a.z - b.z;
            return x * x + y * y + z * z < epsilon;
        }

        /// <summary>
        /// The vector scaled to length 1, or zero when it is too short to have a direction.
        /// </summary>
        public static Vector3 GetNormalize(this Vector3 value)
        {
            float magnitude = (float)System.Math.Sqrt(value.x * value.x + value.y * value.y + value.z * value.z);
            if (magnitude > 1e-5f)
            {
                return new Vector3(value.x / magnitude, value.y / magnitude, value.z / magnitude);
            }
            return new Vector3(0f, 0f, 0f);
        }

        /// <summary>
        /// Moves current toward target by at most maxDistanceDelta, without overshooting.
        /// </summary>
        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            float x = target.x - current.x;
            float y = target.y - current.y;
            float z = target.z - current.z;
            float sqrDistance = x * x + y * y + z * z;
            if (sqrDistance == 0f || (maxDistanceDelta >= 0f && sqrDistance <= maxDistanceDelta * maxDistanceDelta))
            {
                return target;
            }
            float step = maxDistanceDelta / (float)System.Math.Sqrt(sqrDistance);
            return new Vector3(current.x + x * step, current.y + y * step, current.z + z * step);
        }

        public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime)
        {
            return SmoothDamp(current, target, ref currentVelocity, smoothTime, Time.deltaTime);
        }

        /// <summary>
        /// Critically damped spring toward target (reached in about smoothTime seconds); it never
        /// overshoots, and the velocity is kept between calls in currentVelocity.
        /// </summary>
        public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime, float deltaTime)
        {
            smoothTime = smoothTime < 0.0001f ? 0.0001f : smoothTime;
            float omega = 2f / smoothTime;
            float x = omega * deltaTime;
            float decay = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);

            float changeX = current.x - target.x;
            float changeY = current.y - target.y;
            float changeZ = current.z - target.z;

            float tempX = (currentVelocity.x + omega * changeX) * deltaTime;
            float tempY = (currentVelocity.y + omega * changeY) * deltaTime;
            float tempZ = (currentVelocity.z + omega * changeZ) * deltaTime;

            currentVelocity = new Vector3((currentVelocity.x - omega * tempX) * decay,
                                          (currentVelocity.y - omega * tempY) * decay,
                                          (currentVelocity.z - omega * tempZ) * decay);

            Vector3 output = new Vector3(target.x + (changeX + tempX) * decay,
                                         target.y + (changeY + tempY) * decay,
                                         target.z + (changeZ + tempZ) * decay);

            // Past the target: stop on it.
            float overshoot = (target.x - current.x) * (output.x - target.x)
                              + (target.y - current.y) * (output.y - target.y)
                              + (target.z - current.z) * (output.z - target.z);
            if (overshoot > 0f)
            {
                output = target;
                currentVelocity = new Vector3(0f, 0f, 0f);
            }
            return output;
        }
    }
}
