/*
 * Declares an empty internal class that has no members.
 */
namespace App {
  internal class CounterBlock { }
}
