/*
 * Bit values that can be combined with bitwise OR; LSF_BASIC, being zero, sets no bit.
 */
using UnityEngine;

namespace SLua
{
	public enum LuaSvrFlag
	{
		LSF_BASIC = 0,
		LSF_EXTLIB = 0x01,
		LSF_3RDDLL = 0x02,
	}
}
