/// <summary>
/// The four operations in the order a student goes through them; Done follows the last one.
/// Code compares values with &lt; and &gt;=, so the order matters.
/// </summary>
public enum MathProcedure
{
    Addition,
    Subtraction,
    Multiplication,
    Division,
    Done
}
