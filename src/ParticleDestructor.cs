using UnityEngine;

/*
	パーティクルが終わったら削除するよ
*/
public class ParticleDestructor : MonoBehaviour
{
	public GameObject		destructorTarget;
	private AudioSource		audioSrc;
	private ParticleSystem	particle;
	// A flag which indicates whether the particle system is played.
	private bool			isPlayingParticle;

	// ---------------------------------------
	// Called when the script is enabled.
	// ---------------------------------------
	void Awake ()
	{
		this.particle = this.gameObject.GetComponent<ParticleSystem>();
		// Without a ParticleSystem the script removes itself and never destroys anything.
		if (particle == null)
		{
			Object.Destroy(this);
			return ;
		}
		this.audioSrc = this.gameObject.GetComponent<AudioSource>();

		// Check whether the object is played automatically.
		isPlayingParticle = this.particle.playOnAwake;

		// When deleting the game object is not selected.
		if (this.destructorTarget == null)
			destructorTarget = this.gameObject;
	}
	// ---------------------------------------
	// Called every frame.
	// ---------------------------------------
	void		Update ()
	{
		// When neither the particle nor the sound is playing any more.
		if (! IsPlayingParticle() && ! IsPlayingSound())
		{
			Object.Destroy(destructorTarget);
		}
	}
	private bool IsPlayingParticle ()
	{
		// Reports playing until the particle has been seen playing and has then stopped.
		bool ret = true;

		// ・When the particle isn't played yet,
		if (! isPlayingParticle)
		{
			// check playing the particle.
			isPlayingParticle = particle.isPlaying;
		}
		else
		{
			// If the game object doesn't maintain playing the particle,
			if (! particle.isPlaying)
				ret = false;
		}
		return (ret);
	}
	private bool	IsPlayingSound ()
	{
		bool ret = false;
		if (this.audioSrc != null && this.audioSrc.isPlaying)
			ret = true;
		return (ret);
	}

	/**
		When the object becomes invisible, the gameObject has been specified to be deleted
		by the destructorTarget is deleted.
	*/
	void		OnBecameInvisible ()
	{
		// Leaving every camera's view also destroys the target, even mid-effect.
		if (destructorTarget != null)
		{
			Object.Destroy(destructorTarget);
		}
	}
}
