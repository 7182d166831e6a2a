/*
 * Names the two places a counter can go relative to the name.
 */
namespace RenomeadorPro.Core.Models;

public enum CounterPosition
{
    BeforeName,
    AfterName
}
