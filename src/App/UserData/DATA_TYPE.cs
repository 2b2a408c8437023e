/*
 * Gives each user data class its own single-bit flag, from 1 through 1024, so several types can be
 * combined in one uint mask; UDNavEquip clears its 256 bit after a successful load.
 */
using System;
using System.Collections.Generic;

namespace App.UserData
{
    public static class DATA_TYPE
    {
        public static readonly Dictionary<Type, uint> UserDataDic = new Dictionary<Type, uint>
        {
           {typeof(UDPlayerData),		    1U},
           {typeof(UDInventory),			2U},
           {typeof(UDDeckData),		        4U},
           {typeof(UDCaseData),		        8U},
           {typeof(UDAppearance),		    16U},
           {typeof(UDEquip),		        32U},
           {typeof(UDCostume),		        64U},
           {typeof(UDNavAppearance),		128U},
           {typeof(UDNavEquip),			    256U},
           {typeof(UDNavCostume),		    512U},
           {typeof(UDSponsorData),		    1024U}

        };
    }
}
