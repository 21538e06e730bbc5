/*
 * Pairs an academic year with a term as a value used for hashing and equality. Its display form
 * joins the year and "年度" with the term's display representation. The parameterless constructor
 * takes the current academic year and term.
 */
using PandA.Utils;

namespace PandA.Lectures;

internal sealed class TermObject
{
  internal int Year { get; set; }

  internal Terms Term { get; set; }

  internal TermObject()
  {
    this.Year = LecturePeriod.CurrentYear;
    this.Term = LecturePeriod.CurrentTerm;
  }

  internal TermObject(int year, Terms term)
  {
    this.Year = year;
    this.Term = term;
  }

  public override int GetHashCode() => (Year, Term).GetHashCode();

  public override bool Equals(object? obj) => obj is TermObject data && Year == data.Year && Term == data.Term;

  public override string ToString() => $"{Year}年度{CustomAttributeManager.ToString<DisplayRepresentationAttribute>(Term)}";

  public static bool operator ==(TermObject left, TermObject right)
  {
    // A null left operand always compares unequal; otherwise Equals decides, comparing both year
    // and term.
    return left is null ? false : left.Equals(right);
  }

  public static bool operator !=(TermObject left, TermObject right)
  {
    return !(left == right);
  }
}
