/*
 * Records the screen size on Reset and reports whether it has changed since then; before the first
 * Reset it compares against 0 by 0.
 */
using UnityEngine;

namespace App
{
	public class ScreenSizeChecker
	{
		private int m_Width;
		private int m_Height;

		public ScreenSizeChecker()
		{
		}
		
		public void Reset()
		{
			m_Width = Screen.width;
			m_Height = Screen.height;
		}
		
		public bool isChanged()
		{
			return (m_Width != Screen.width) || (m_Height != Screen.height);
		}
	}
}
