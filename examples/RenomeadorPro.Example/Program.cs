/*
 * Turns command-line arguments into rename rules, a target kind, a depth flag and an apply flag,
 * then prints one preview line per item with its proposed name and status. Only with --apply does
 * it rename on disk, and afterwards it offers a single undo. Each option rebuilds the immutable
 * rules record with `with`. Any argument error, or a missing folder, prints the usage text and
 * exits with 1.
 */
using RenomeadorPro.Core.Models;
using RenomeadorPro.Core.Services;

const string usage = "Uso: dotnet run --project examples/RenomeadorPro.Example -- <pasta> [--prefix T] [--suffix T] [--search-text T] [--replacement-text T] [--remove-text T] [--remove-accents] [--case-mode None|Upper|Lower|Title] [--ignore-original-name] [--use-counter] [--start-number N] [--digits N] [--separator T] [--counter-position BeforeName|AfterName] [--target Files|Folders|FilesAndFolders] [--include-subfolders] [--apply]";

string? folder = null;
var rules = new RenameRules();
var target = RenameTarget.Files;
var includeSubfolders = false;
var apply = false;
try
{
    for (var i = 0; i < args.Length; i++)
    {
        // Value() moves the shared loop index forward, so an option's value is consumed and not
        // read again as an option. If the option is the last argument, it throws with the option's
        // own name; for example, a trailing "--digits" throws ArgumentException("--digits").
        string Value() => ++i < args.Length ? args[i] : throw new ArgumentException(args[i - 1]);
        switch (args[i])
        {
            case "--prefix": rules = rules with { Prefix = Value() }; break;
            case "--suffix": rules = rules with { Suffix = Value() }; break;
            case "--search-text": rules = rules with { SearchText = Value() }; break;
            case "--replacement-text": rules = rules with { ReplacementText = Value() }; break;
            case "--remove-text": rules = rules with { RemoveText = Value() }; break;
            case "--remove-accents": rules = rules with { RemoveAccents = true }; break;
            case "--case-mode": rules = rules with { CaseMode = Enum.Parse<TextCaseMode>(Value(), ignoreCase: true) }; break;
            case "--ignore-original-name": rules = rules with { IgnoreOriginalName = true }; break;
            case "--use-counter": rules = rules with { UseCounter = true }; break;
            case "--start-number": rules = rules with { StartNumber = int.Parse(Value()) }; break;
            case "--digits": rules = rules with { Digits = int.Parse(Value()) }; break;
            case "--separator": rules = rules with { Separator = Value() }; break;
            case "--counter-position": rules = rules with { CounterPosition = Enum.Parse<CounterPosition>(Value(), ignoreCase: true) }; break;
            case "--target": target = Enum.Parse<RenameTarget>(Value(), ignoreCase: true); break;
            case "--include-subfolders": includeSubfolders = true; break;
            case "--apply": apply = true; break;
            // Only the first argument without "--" becomes the folder. A second such argument
            // falls to default and fails the parse.
            case var argument when folder is null && !argument.StartsWith("--"): folder = argument; break;
            default: throw new ArgumentException(args[i]);
        }
    }
}
catch (Exception ex) when (ex is ArgumentException or FormatException or OverflowException)
{
    // Unknown options, missing values, unknown enum names, non-numeric numbers and numbers beyond
    // int all end here. Clearing the folder sends them to the usage message below.
    folder = null;
}

// This is also reached when no folder argument was given at all.
if (folder is null)
{
    Console.Error.WriteLine(usage);
    return 1;
}

var fileSystem = new PhysicalFileSystemService();
IReadOnlyList<PreviewItem> preview;
try
{
    // Only a missing folder is caught here, and its message is printed as is. Any other exception
    // from planning is not caught.
    preview = new RenamePlanner(fileSystem).GeneratePreview(folder, target, includeSubfolders, rules);
}
catch (DirectoryNotFoundException ex)
{
    Console.Error.WriteLine(ex.Message);
    return 1;
}

foreach (var item in preview)
{
    Console.WriteLine($"{item.TypeName}\t{item.Item.RelativePath} -> {item.NewName}\t{item.StatusText}: {item.Message}");
}

// Without --apply the run only previews, and nothing on disk changes.
if (!apply)
{
    return 0;
}

var operations = new RenameOperationService(fileSystem);
Report(operations.Apply(preview));
if (operations.HasUndo)
{
    Console.Write("Desfazer? (s/N) ");
    // Only "s" undoes, in any case and with spaces trimmed. Empty input, or null at end of input,
    // keeps the renames.
    if (string.Equals(Console.ReadLine()?.Trim(), "s", StringComparison.OrdinalIgnoreCase))
    {
        Report(operations.UndoLast());
    }
}

return 0;

// Prints the summary line first, then each error on its own line, for both apply and undo.
static void Report(RenameOperationResult result)
{
    Console.WriteLine(result.ToSummary());
    foreach (var error in result.Errors)
    {
        Console.WriteLine(error);
    }
}
