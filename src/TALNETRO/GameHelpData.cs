using UnityEngine;

namespace TALNETRO
{
    /// <summary>
    /// One step of a game's in-game tutorial, read from Resources/GameHelpData (a JSON array of
    /// steps): its text in each language and the finger paths shown with it.
    /// </summary>
    public class GameHelpData
    {
        public HelpText text;
        public Finger[] fingers;
    }

    /// <summary>
    /// A tutorial step's text by language; an empty entry falls back to English.
    /// </summary>
    public class HelpText
    {
        public string en;
        public string zhCHS;
        public string zhCHT;
        public string de;
        public string es;
        public string fr;
        public string it;
        public string ja;
        public string ko;
        public string pt;
        public string ru;
    }

    /// <summary>
    /// One finger's path: the viewport points (0..1) it moves through, in order.
    /// </summary>
    public class Finger
    {
        public Vector3[] Positions;
    }
}
