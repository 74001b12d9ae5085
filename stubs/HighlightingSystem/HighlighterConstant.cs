// Stand-in for the Highlighting System's HighlighterConstant helper component: switched on and off, draws no outline.
using UnityEngine;

public class HighlighterConstant : MonoBehaviour
{
}
