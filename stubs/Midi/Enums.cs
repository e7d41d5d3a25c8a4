// Stand-in for the MIDI library the program names (namespace Midi): channels, pitches and
// controls as the program uses them.
namespace Midi
{
    public enum Channel
    {
        Channel1, Channel2, Channel3, Channel4, Channel5, Channel6, Channel7, Channel8,
        Channel9, Channel10, Channel11, Channel12, Channel13, Channel14, Channel15, Channel16
    }

    //MIDI notes 0..127; the program shows them with "Neg" as "-" and "Sharp" as "#"
    public enum Pitch
    {
        CNeg1, CSharpNeg1, DNeg1, DSharpNeg1, ENeg1, FNeg1, FSharpNeg1, GNeg1, GSharpNeg1, ANeg1, ASharpNeg1, BNeg1,
        C0, CSharp0, D0, DSharp0, E0, F0, FSharp0, G0, GSharp0, A0, ASharp0, B0,
        C1, CSharp1, D1, DSharp1, E1, F1, FSharp1, G1, GSharp1, A1, ASharp1, B1,
        C2, CSharp2, D2, DSharp2, E2, F2, FSharp2, G2, GSharp2, A2, ASharp2, B2,
        C3, CSharp3, D3, DSharp3, E3, F3, FSharp3, G3, GSharp3, A3, ASharp3, B3,
        C4, CSharp4, D4, DSharp4, E4, F4, FSharp4, G4, GSharp4, A4, ASharp4, B4,
        C5, CSharp5, D5, DSharp5, E5, F5, FSharp5, G5, GSharp5, A5, ASharp5, B5,
        C6, CSharp6, D6, DSharp6, E6, F6, FSharp6, G6, GSharp6, A6, ASharp6, B6,
        C7, CSharp7, D7, DSharp7, E7, F7, FSharp7, G7, GSharp7, A7, ASharp7, B7,
        C8, CSharp8, D8, DSharp8, E8, F8, FSharp8, G8, GSharp8, A8, ASharp8, B8,
        C9, CSharp9, D9, DSharp9, E9, F9, FSharp9, G9
    }

    //MIDI controls 0..127, named by their number
    public enum Control
    {
    }
}
