/*
 * Serializable user settings for sound volumes, graphics level, camera controls and matchmaking.
 * CheckUpdate compares two instances over the sound, graphics and camera fields only. Clone gives
 * a shallow snapshot that can be compared against later.
 */
using System;
using Zenlavan;

namespace App
{
    [Serializable]
    public sealed class ConfigSave : ICloneable, ISaveDataBase
    {
        /// <summary>
        /// Equal to the three volume defaults below; nothing in this class limits a field by it.
        /// </summary>
        public const int PARAM_MAX = 10;

        public int bgm_volume   = 10;
        public int se_volume    = 10;
        public int voice_volume = 10;

        public GraphicUtil.eLevel graphic_level;

        public bool cam_y_rev;
        public bool cam_x_rev;

        public bool cam_assist       = true;
        public bool auto_look        = true;
        public bool map_rotate       = true;
        public bool swipe_cam        = true;
        public int  cam_UDSensitive  = 4;
        public int  cam_LRSensitive  = 4;
        public int  cam_UDRate       = 4;
        public int  cam_aimUDRate    = 4;
        public int  cam_LRRate       = 4;
        public int  cam_aimLRRate    = 4;
        
        public int   matching_channel = 0;
        public int   matching_max_player;
        public int   matching_stg_no;
        public float matching_wait = 30f;
        public bool  createRoomFlag = true;
        
        public bool useLargeMap = false;
        public bool useRandomMap = true;
        public float battleTime;

        public string GetFileName() { return "ConfigSave_2"; }
        public string GetVersion()  { return "0.1"; }
        public uint GetCryptKey()   { return 0x58368A25u; }
        
        /// <summary>
        /// Returns true at the first field that differs. The matching fields, createRoomFlag,
        /// useLargeMap, useRandomMap and battleTime are not compared, so a change only to those
        /// returns false. Example: two copies that are equal except cam_LRRate 4 and 5 give true. A
        /// null save throws on the first field read.
        /// </summary>
        public bool CheckUpdate(ConfigSave save)
        {
            if(bgm_volume != save.bgm_volume){ return true; }
            if(se_volume != save.se_volume){ return true; }
            if(voice_volume != save.voice_volume){ return true; }
        
            if(graphic_level != save.graphic_level){ return true; }
        
            if(cam_y_rev != save.cam_y_rev){ return true; }
            if(cam_x_rev != save.cam_x_rev){ return true; }
            if(cam_assist != save.cam_assist){ return true; }
            if(auto_look != save.auto_look){ return true; }
            if(map_rotate != save.map_rotate){ return true; }
            if(swipe_cam != save.swipe_cam){ return true; }

            if(cam_UDSensitive != save.cam_UDSensitive){ return true; }
            if(cam_LRSensitive != save.cam_LRSensitive){ return true; }
            if(cam_UDRate != save.cam_UDRate){ return true; }
            if(cam_aimUDRate != save.cam_aimUDRate){ return true; }
            if(cam_LRRate != save.cam_LRRate){ return true; }
            if(cam_aimLRRate != save.cam_aimLRRate){ return true; }
        
            return false;
        }
        
        /// <summary>
        /// Returns a shallow field-by-field copy that CheckUpdate can later compare with the edited
        /// object.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
