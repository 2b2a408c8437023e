/*
 * Record holding a single sound cue name string, cueName.
 */
using UnityEngine;

namespace App
{
	public class SndMappingParam : LocalParamBase
	{

		public string cueName;
	}
}
