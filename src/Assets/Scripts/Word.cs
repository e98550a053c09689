/*
 * Pairs a word's text with the Letter objects of its cells on the grid.
 */
using System.Collections.Generic;

public class Word
{
    public string Text;
    public List<Letter> LetterPositions;

    public Word(string text, List<Letter> letterPositions)
    {
        Text = text;
        LetterPositions = letterPositions;
    }
}
