// The puzzle's part of the book scene: the puzzle button on the reader's top frame (it works on the reader only)
// and the PuzzleStarter with the "Content" object that takes the puzzle in. The puzzle's own buttons (the difficulty
// radio buttons under "level_selector" and "btnBack") come with each puzzle in the PuzzleContainer prefab.
using UnityEngine;

public static partial class BookScene
{
    static void Puzzle()
    {
        var puzzleBtn = Plane("btnPuzzle", GameObject.Find("topframe_right").transform, 0, 0, -1, 100, 100, null, true);
        puzzleBtn.AddComponent<PuzzleBtnController>().widgetSettings.canExecute = false;

        Node("Content", null).AddComponent<PuzzleStarter>();
    }
}
