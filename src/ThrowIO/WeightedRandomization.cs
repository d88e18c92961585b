/*
 * Picks one list item at random, with a chance proportional to its integer weight; weights 3 and 1
 * give the first item three draws in four. An empty list returns default.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ThrowIO
{
  public static class WeightedRandomization
  {
    public static T Choose<T>(List<T> list) where T : IWeighted
    {
      if (list.Count == 0) return default(T);
      //add up all weights
      var totalWeight = list.Sum(c => c.GetWeight());
      //randomly get from range of weights
      int rand = Random.Range(0, totalWeight);
      int i = 0;
      foreach (T item in list)
      {
        for (int j = i; j < item.GetWeight() + i; j++)
        {
          if (j >= rand)
            return item;
        }
        i += item.GetWeight();
      }
      return list.First();
    }
  }
}
