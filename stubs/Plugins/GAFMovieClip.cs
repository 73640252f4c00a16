// Stand-in for the GAF plug-in's movie clip (a converted Flash animation): nothing is drawn; the clip plays a fixed number
// of frames, one per Update, from the frame it is told, then stops.
using System;
using UnityEngine;

namespace GAF.Core
{
	public class GAFMovieClip : MonoBehaviour
	{
		private const uint FRAME_COUNT = 150;
		private uint currentFrame;
		private bool playing = true;

		private void Update()
		{
			if(playing)
			{
				currentFrame++;
				if(currentFrame >= FRAME_COUNT)
				{
					playing = false;
				}
			}
		}
		public bool isPlaying()
		{
			return playing;
		}
		public void gotoAndPlay(uint frame)
		{
			currentFrame = frame;
			playing = true;
			Console.WriteLine("[animation] " + gameObject.name + " plays from frame " + frame);
		}
	}
}
