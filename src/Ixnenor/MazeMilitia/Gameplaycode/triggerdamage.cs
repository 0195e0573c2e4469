/*
 * Applies continuous melee damage from a trigger collider while setOn is true, and drives spark
 * and blood particle emission and a looping "sawimpact" sound to match. On each physics step that
 * a collider stays inside, its root receives a Damage message scaled by Time.deltaTime, so damage
 * works as a per-second rate. Roots tagged Player or Enemy get blood and a per-accessory damage
 * check; all other roots get sparks. Leaving the trigger, or having setOn off (checked every
 * Update), sets every emission rate to zero and stops the sound.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
	/// <summary>
	/// Trigger damage.
	/// </summary>
	public class triggerdamage : MonoBehaviour 
	{
		/// <summary>
		/// The damage.
		/// </summary>
		public float damage = 5f;
		/// <summary>
		/// The particles.
		/// </summary>
		public Transform particles;
		/// <summary>
		/// The bloodparticles.
		/// </summary>
		public Transform bloodparticles;
		/// <summary>
		/// The curve.
		/// </summary>
		private AnimationCurve curve;
		/// <summary>
		/// The set on.
		/// </summary>
		public bool setOn;
		/// <summary>
		/// The owner.
		/// </summary>
		public GameObject owner;
		/// <summary>
		/// The last game object.
		/// </summary>
		private Transform lastGameObject;
		
		/// <summary>
		/// The player health.
		/// </summary>
		private PlayerHealth playerHealth;

		/// <summary>
		/// Start this instance.
		/// </summary>
		void Start () 
		{
			// Rate curve rising from 0.1 at time 0 to 1.0 at 0.75; each MinMaxCurve below
			// multiplies it, so a multiplier of 8 gives rates from 0.8 up to 8.
			curve=new AnimationCurve();
			curve.AddKey(0f,0.1f);
			curve.AddKey(0.75f,1.0f);
			AudioManager.Instance.StopAudio("sawimpact");
		}
		
		/// <summary>
		/// Update this instance.
		/// </summary>
		void Update () 
		{
			// While switched off, emission and sound are cleared every frame, not just once.
			if (!setOn) 
			{
				AudioManager.Instance.StopAudio("sawimpact");
				ParticleSystem[] alive=particles.GetComponentsInChildren<ParticleSystem>();
				foreach (ParticleSystem parsys in alive) {
					ParticleSystem.EmissionModule emission = parsys.emission;
					emission.rate = new ParticleSystem.MinMaxCurve(0f,curve);
				}
				ParticleSystem[] bloodalive=bloodparticles.GetComponentsInChildren<ParticleSystem>();
				foreach (ParticleSystem parsys in bloodalive) {
					ParticleSystem.EmissionModule emission = parsys.emission;
					emission.rate = new ParticleSystem.MinMaxCurve(0f,curve);
				}
			}
		}
		
		/// <summary>
		/// Raises the trigger stay event.
		/// </summary>
		/// <param name="other">Other.</param>
		void OnTriggerStay(Collider other)
		{
			if (setOn) 
			{
				bool isDamageApplicable = true;
				// Tags are checked on the root, so any child collider of a player or enemy counts
				// as a hit on that character.
				if (((other.transform.root.CompareTag ("Player"))) || ((other.transform.root.CompareTag ("Enemy")))) 
				{
					// The hit collider's own tag selects the accessory. A non-damageable accessory
					// still gets blood and sound, but no Damage message.
					int accesoryNo = AccessoryInformation.GetAccesoryNo (other.transform.tag);
					if (!AccessoryInformation.IsDamageApplicable (accesoryNo)) {
						isDamageApplicable = false;
					}

					// PlayerHealth is looked up again only when the root differs from the previous
					// one.
					if (other.transform.root != lastGameObject) {
						playerHealth = other.transform.root.GetComponent<PlayerHealth> ();
						lastGameObject = other.transform.root;
					}

					ParticleSystem[] alive=bloodparticles.GetComponentsInChildren<ParticleSystem>();
					foreach (ParticleSystem parsys in alive) {
						ParticleSystem.EmissionModule emission = parsys.emission;
						emission.rate = new ParticleSystem.MinMaxCurve(8,curve);
					}
					AudioManager.Instance.PlaySFXIfNotPlaying ("sawimpact");
					if (isDamageApplicable) {
						// Sends damage × deltaTime per call, so damage 5 at a 0.02 s physics step
						// sends 0.1 each time, about 5 per second. owner must be assigned because
						// its transform is read.
						other.transform.root.SendMessage ("Damage", new DamageParameters {damage = damage * Time.deltaTime, originalSource = owner.transform,damageType = DamageParameters.DamageType.melee}, SendMessageOptions.DontRequireReceiver);
					}
				}
				else
				{
					ParticleSystem[] alive=particles.GetComponentsInChildren<ParticleSystem>();
					foreach (ParticleSystem parsys in alive) {
						ParticleSystem.EmissionModule emission = parsys.emission;
						emission.rate = new ParticleSystem.MinMaxCurve (20, curve);
					}
					AudioManager.Instance.PlaySFXIfNotPlaying ("sawimpact");

					// Non-character roots also get the message; DontRequireReceiver lets roots
					// without a Damage handler ignore it.
					other.transform.root.SendMessage ("Damage", new DamageParameters {damage = damage * Time.deltaTime, originalSource = owner.transform,damageType = DamageParameters.DamageType.melee}, SendMessageOptions.DontRequireReceiver);
				}
				
			}
			else
			{
				ParticleSystem[] alive=particles.GetComponentsInChildren<ParticleSystem>();
				foreach (ParticleSystem parsys in alive) {
					ParticleSystem.EmissionModule emission = parsys.emission;
					emission.rate = new ParticleSystem.MinMaxCurve (0f, curve);
				}
				ParticleSystem[] bloodalive=bloodparticles.GetComponentsInChildren<ParticleSystem>();
				foreach (ParticleSystem parsys in bloodalive) {
					ParticleSystem.EmissionModule emission = parsys.emission;
					emission.rate = new ParticleSystem.MinMaxCurve(0f, curve);
				}
				AudioManager.Instance.StopAudio("sawimpact");		
			}
		}
		
		/// <summary>
		/// Raises the trigger exit event.
		/// </summary>
		/// <param name="other">Other.</param>
		void OnTriggerExit (Collider other)
		{
			// Any collider leaving clears both effects and the sound, even if another is still
			// inside; the next OnTriggerStay for that one restarts them.
			ParticleSystem[] alive=particles.GetComponentsInChildren<ParticleSystem>();
			foreach (ParticleSystem parsys in alive) 
			{
				ParticleSystem.EmissionModule emission = parsys.emission;
				emission.rate = new ParticleSystem.MinMaxCurve(0f,curve);
			}
			ParticleSystem[] bloodalive=bloodparticles.GetComponentsInChildren<ParticleSystem>();
			foreach (ParticleSystem parsys in bloodalive) 
			{
				ParticleSystem.EmissionModule emission = parsys.emission;
				emission.rate = new ParticleSystem.MinMaxCurve(0f,curve);
			}
			AudioManager.Instance.StopAudio("sawimpact");
		}
	}
}
