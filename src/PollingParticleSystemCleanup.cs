using UnityEngine;

/// <summary>
/// Destroys its GameObject once the particle system on it is no longer alive.
/// </summary>
public class PollingParticleSystemCleanup : CoreMonoBehaviour {
	private ParticleSystem PolledParticleSystem;

	protected override void Awake() {
		base.Awake();
		PolledParticleSystem = GetComponent<ParticleSystem>();
	}

	void Update() {
		if (PolledParticleSystem == null || !PolledParticleSystem.IsAlive()) {
			Destroy(MyGameObject);
		}
	}
}
