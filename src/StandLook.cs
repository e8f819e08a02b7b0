using UnityEngine;

namespace BizarreJoJoStands
{
    // The colours and head shape of one stand.
    public class StandLook
    {
        /// <summary>
        /// Used as the stand's lookup name.
        /// </summary>
        public string Key;
        public Color Body;
        public Color Glow;
        public Color Accent;
        public Color Detail;
        public Color Eye;
        public HeadStyle Head;
    }
}
