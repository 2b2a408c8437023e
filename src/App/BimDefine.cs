/*
 * Holds bomb type enums, range bit flags and default ids. It maps id strings to types by cutting
 * off everything from the last underscore, so "bim_timer_0001" becomes "bim_timer" and maps to
 * TIMER. A name with no underscore makes LastIndexOf return -1, so Substring throws
 * ArgumentOutOfRangeException.
 */
using UnityEngine;

namespace App {
  public class BimDefine {
    /// <summary>
    /// 爆弾タイプ
    /// </summary>
    public enum eBimType {
      NONE = -1,
      CRACKER = 0,
      TIMER,
      HOMING,
      FIXING,
      STRANGE,
      MAX,
      /// <summary>
      /// NUM aliases MAX, so both equal 5, the count of types from CRACKER through STRANGE.
      /// </summary>
      NUM = MAX
    };
    public enum eSpType {
      NONE = -1,
      FLAME = 0,
    };
    /// <summary>
    /// ロックオン判敵部分
    /// </summary>
    public enum eTargetPointType {
      RING = 0,
      BOX,
    };
    /// <summary>
    /// 射程タイプ光 flags 複数選択可!
    /// </summary>
    public class RANGEF {
      /// <summary>
      /// Bits combine: SHORT | LONG is 5.
      /// </summary>
      public const uint SHORT = (1U << 0); // 近距離
      public const uint MIDDLE = (1U << 1); // 中距離
      public const uint LONG = (1U << 2); // 長距離
    };

    /// <summary>
    /// 爆弾タイプ名、連鎖を乗っ取るために必要となる
    /// </summary>
    public static string[] RecoverBimTypeName = new string[] {
      "bim_cracker_0001",
      "bim_flame_0001",
      "bim_homing_0001",
      "bim_fixing_0001",
    };

    public static readonly string DEFAULT_CRACKER_ID = "bim_cracker_0001";
    public static readonly string DEFAULT_TIMER_ID = "bim_timer_0001";
    public static readonly string DEFAULT_FLAME_ID = "bim_flame_0001";
    public static readonly string DEFAULT_HOMING_ID = "bim_homing_0001";
    public static readonly string DEFAULT_FIXING_ID = "bim_fixing_0001";

    public static eBimType GetBimTypeFromName(string name) {
      eBimType bimType = eBimType.CRACKER;
      string bimTypeName = name.Substring(0, name.LastIndexOf("_"));
      switch (bimTypeName) {
        case "bim_cracker":
          bimType = eBimType.CRACKER;
          break;
        case "bim_timer":
          bimType = eBimType.TIMER;
          break;
        case "bim_homing":
          bimType = eBimType.HOMING;
          break;
        case "bim_fixing":
          bimType = eBimType.FIXING;
          break;
        default:
          // Any other prefix, "bim_flame" included, yields STRANGE; the flame kind is reported
          // only by GetBimSubTypeFromName.
          bimType = eBimType.STRANGE;
          break;
      }
      return bimType;
    }

    /// <summary>
    /// Returns FLAME only for the "bim_flame" prefix and NONE for every other name.
    /// </summary>
    public static eSpType GetBimSubTypeFromName(string name) {
      eSpType type = eSpType.NONE;
      string bimTypeName = name.Substring(0, name.LastIndexOf("_"));
      switch (bimTypeName) {
        case "bim_flame":
          type = eSpType.FLAME;
          break;
        default:
          type = eSpType.NONE;
          break;
      }
      return type;
    }

    /// <summary>
    /// Uses the same suffix stripping for cartridge ids: "mat_change_homing_0001" gives HOMING, and
    /// unknown prefixes give STRANGE.
    /// </summary>
    public static eBimType GetBimTypeFromCartridge(string name) {
      eBimType bimType = eBimType.CRACKER;
      string bimTypeName = name.Substring(0, name.LastIndexOf("_"));
      switch (bimTypeName) {
        case "mat_change_cracker":
          bimType = eBimType.CRACKER;
          break;
        case "mat_change_timer":
          bimType = eBimType.TIMER;
          break;
        case "mat_change_homing":
          bimType = eBimType.HOMING;
          break;
        case "mat_change_fixing":
          bimType = eBimType.FIXING;
          break;
        default:
          bimType = eBimType.STRANGE;
          break;
      }
      return bimType;
    }

    public static string GetDefaultBimIdFromType(eBimType type) {
      string id = string.Empty;
      switch (type) {
        case eBimType.CRACKER:
        // NONE, MAX and CRACKER all fall to the cracker id, while STRANGE maps to the flame id. So
        // "bim_flame_0001" round-trips through GetBimTypeFromName and back here.
        default:
          id = DEFAULT_CRACKER_ID;
          break;
        case eBimType.TIMER:
          id = DEFAULT_TIMER_ID;
          break;
        case eBimType.STRANGE:
          id = DEFAULT_FLAME_ID;
          break;
        case eBimType.HOMING:
          id = DEFAULT_HOMING_ID;
          break;
        case eBimType.FIXING:
          id = DEFAULT_FIXING_ID;
          break;
      }
      return id;
    }
  }
}
