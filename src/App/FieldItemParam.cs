/*
 * Plain data holder with string ids and times, two counts and a hidden flag.
 */
namespace App
{
    public class FieldItemParam : LocalParamBase
    {
        public string popPosId;
        public string contentId;
        public string initPopTime;
        public string rePopTime;
        public int popNumMax;
        /// <summary>
        /// Starts at one unless the creator assigns another value.
        /// </summary>
        public int num = 1;
        public bool isHidden;
    }
}
