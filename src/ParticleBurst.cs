/*
 * Emits a fixed burst of 30 particles from every particle system in the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParticleBurst : MonoBehaviour {
    public List<ParticleSystem> particleSysList;
    public void EmitParticles () {
        for (int i = 0; i < particleSysList.Count; i++) {
            particleSysList[i].Emit (30); //최대 파티클
        }
 
    }
}
