// Stand-in for the Highlighting System's Highlighter component (HighlightingSystem): switched on and off, draws no outline.
using UnityEngine;

namespace HighlightingSystem
{
    public class Highlighter : MonoBehaviour
    {
    }
}
