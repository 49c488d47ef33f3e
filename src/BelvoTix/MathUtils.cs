/*
 * Holds an inclusive random integer helper and the launch speed needed for a given elevation
 * angle.
 */
using UnityEngine;

namespace BelvoTix
{
    public static class MathUtils
    {
        /// <summary>
        /// 随机整数，包含max
        /// </summary>
        public static int GetRandomNumber(int min, int max)
        {
            // The integer Random.Range excludes max, hence the +1: (1, 6) yields 1 to 6.
            return Random.Range(min, max + 1);
        }

        /// <summary>
        /// 抛射初速度：以angle度仰角发射，在水平distance处落到相对高度height
        /// </summary>
        public static float GetVelocity(float distance, float angle, float gravity, float height)
        {
            float rad = angle * Mathf.Deg2Rad;
            float cos = Mathf.Cos(rad);
            // Solves y = x·tanθ − g·x²/(2v²cos²θ) for v; the root is real only while
            // distance·tan(angle) exceeds height.
            return Mathf.Sqrt(gravity * distance * distance / (2 * cos * cos * (distance * Mathf.Tan(rad) - height)));
        }
    }
}
