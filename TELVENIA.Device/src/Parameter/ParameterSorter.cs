using System;
using System.Collections.Generic;
using System.Linq;

using TELVENIA.Device.Parameter.Attributes;

namespace TELVENIA.Device.Parameter
{
    /// <summary>
    /// Sortering parameters by dependencies.
    /// </summary>
    public static class ParameterSorter
    {
        /// <summary>
        /// Sorting the parameters so that parameters without dependencies are first.
        /// </summary>
        /// <param name="a_parameters">The list of parameters does sorting.</param>
        /// <returns>The sorted list of parameters.</returns>
        public static List<DeviceParameter> SortByDependencies(List<DeviceParameter> a_parameters)
        {
            // sorted result
            List<DeviceParameter> result = new List<DeviceParameter>();

            // types which are already processed.
            HashSet<Type> typesDone = new HashSet<Type>();

            // list of parameters not yet processed.
            List<DeviceParameter> parameters = new List<DeviceParameter>(a_parameters);

            // Used to detect a pass that placed nothing, which means a missing or circular
            // dependency.
            int countBefore = parameters.Count;


            while (parameters.Count > 0)
            {
                // find all parameters whose dependencies are fulfilled
                foreach (DeviceParameter parameter in parameters)
                {
                    // Each pass places at most one parameter, so the sort takes as many passes as
                    // there are parameters.
                    DependenciesAttribute dependencyAttribute = parameter.Attributes.OfType<DependenciesAttribute>().FirstOrDefault();

                    // no dependencies at all
                    if (dependencyAttribute == null || dependencyAttribute.Types == null || dependencyAttribute.Types.Count == 0)
                    {
                        result.Add(parameter);
                        // Dependencies are matched by concrete type, so a dependency on a type
                        // absent from the list can never be met.
                        typesDone.Add(parameter.GetType());
                        break;
                    }
                    else
                    {
                        bool allDependenciesFullfilled = true;

                        // check all dependencies
                        foreach (Type dependency in dependencyAttribute.Types)
                        {
                            if (!typesDone.Contains(dependency))
                            {
                                allDependenciesFullfilled = false;
                                break;
                            }
                        }

                        if (allDependenciesFullfilled)
                        {
                            result.Add(parameter);
                            typesDone.Add(parameter.GetType());
                            break;
                        }
                    }
                    // else: go to next parameter
                }
                // remove parameters if already sorted
                parameters.RemoveAll(r => result.Contains(r));

                // View if there is atleast one param removed
                if (parameters.Count == countBefore && parameters.Count > 0)
                {
                    // Break if some parameters dependies didn't found
                    throw new ArgumentException("Some parameter dependencies cannot be fulfilled.", "a_parameters");
                }
                else
                {
                    countBefore = parameters.Count;
                }


            }
            return result;
        }
    }
}
