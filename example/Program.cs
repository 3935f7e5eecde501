// Starts one of the two mods as MelonLoader and the game would, then reads commands: see README.
using System.Globalization;

// Reads and writes all numbers in the invariant culture, so "0.5" parses and prints the same in
// every locale. It prints the menu once, then takes one command per line until end of input or
// "quit", and finally quits the part so that its settings are saved.
CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
// Exactly one argument, naming one of the two parts; anything else prints the usage and exits with
// 1.
if (args is not ["IndexFingersBW" or "IndexFingers"])
{
    Console.Error.WriteLine("usage: dotnet run --project example -- IndexFingersBW|IndexFingers");
    return 1;
}
var part = Part.Load(args[0]);
foreach (dynamic category in part.Menu)
{
    Console.WriteLine(category.name);
    foreach (dynamic element in category.elements)
        Console.WriteLine($"  {element.name}: {element.value}");
}

for (string line; (line = Console.ReadLine()) != null && line != "quit";)
{
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    try
    {
        switch (words)
        {
            // Seven words: a one-letter hand, the four raw curls, B as "1" for held, and the
            // frame's seconds, as in "L 0.64 0 0 0 1 0.1".
            case [[var hand], var middle, var index, var ring, var pinky, var b, var seconds]:
                var curls = part.Frame(hand, float.Parse(middle), float.Parse(index), float.Parse(ring), float.Parse(pinky), b == "1", float.Parse(seconds));
                Console.WriteLine($"middle {curls[0]:0.###} index {curls[1]:0.###} ring {curls[2]:0.###} pinky {curls[3]:0.###}");
                break;
            case ["grab" or "drop", [var hand]]:
                part.Hold(hand, words[0] == "grab");
                Console.WriteLine($"{hand} {(words[0] == "grab" ? "holds an object" : "is empty")}");
                break;
            case ["menu", .. var rest]:
                // A trailing whole number means steps for a float element, so "menu Default Curl
                // Amount -3" steps down three times; without one, the whole rest is the name and
                // the element is selected.
                var steps = int.TryParse(rest[^1], out var n) ? n : (int?)null;
                var name = string.Join(' ', steps == null ? rest : rest[..^1]);
                var element = part.Element(name);
                if (element == null)
                {
                    Console.WriteLine($"no element '{name}' in the menu");
                    break;
                }
                // Bool elements have only Select and float elements only Step, so using the wrong
                // one fails at run time and lands in the catch below.
                if (steps == null)
                    element.Select();
                else
                    element.Step(steps.Value);
                Console.WriteLine($"{name}: {element.value}");
                break;
            default:
                throw new FormatException();
        }
    }
    catch (Exception)
    {
        // Bad numbers, an unknown hand, a bare "menu" or the wrong element kind all end here; the
        // loop goes on with the next line.
        Console.WriteLine($"cannot read '{line}'");
    }
}
part.Quit();
return 0;
