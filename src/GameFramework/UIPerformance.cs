/*
 * Plain holder for an update count and running minimum and maximum times.
 */
using UnityEngine;

using G = GameFramework.GameApplication;

namespace GameFramework
{
    public class UIPerformance
   {
        public float UpdateCount;
        public float MaxTime = -1f;
        public float MinTime = 9.999999e+06f;
   }
}
