/*
 * Drives the draw bar: it shows the standard text key on start, plays a fade-out, or plays the
 * charity fade-in and swaps to the charity key.
 */
using UnityEngine;

namespace TALNETRO
{
	public class TalnetroBarFade : MonoBehaviour 
	{
		public LocalizedTextMesh line1;
		public Animator animator;

		void Start()
		{
			line1.UpdateKey ("TALNETRO.Draw.Bar.Talnetro");
		}

		public void FadeOut()
		{
			animator.Play ("barFadeOut");
		}

        public void UpdateCharityText()
        {
            animator.Play("barFadeInCharity");
            line1.UpdateKey("TALNETRO.Draw.Bar.Charity");
        }
	}
}
