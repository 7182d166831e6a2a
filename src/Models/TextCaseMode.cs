/*
 * Lists the text case modes: none, upper, lower and title.
 */
namespace RenomeadorPro.Core.Models;

public enum TextCaseMode
{
    None,
    Upper,
    Lower,
    Title
}
