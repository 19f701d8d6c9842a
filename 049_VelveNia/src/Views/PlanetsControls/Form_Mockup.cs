/*
 * Defines a callback type that takes a list of BasePlantsStatus values and returns nothing.
 */
using System.Collections.Generic;

namespace VelveNia.Views.PlanetsControls
{
    public delegate void UpdateForm(List<BasePlantsStatus> animation);
}
