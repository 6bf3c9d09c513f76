/*
 * Lists the two particle render modes, with fixed values 0 and 1.
 */
using UnityEngine;

namespace UiParticles
{
    public enum UiParticleRenderMode
    {
        Billboard = 0,
        StreachedBillboard = 1
    }
}
