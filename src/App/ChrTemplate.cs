using System.Collections.Generic;
using UnityEngine;

namespace App
{
	/// <summary>
	/// The named avatar templates (Resources "chara/ChrTemplate").
	/// </summary>
	public class ChrTemplate : ScriptableObject
	{
		public List<ChrTemplateData> Data = new List<ChrTemplateData>();

		/// <summary>The template named name, or null.</summary>
		public ChrTemplateData Get( string name )
		{
			return Data.Find( d => d.m_Name == name );
		}
	}
}
