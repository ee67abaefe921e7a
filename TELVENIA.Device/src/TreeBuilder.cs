/*
 * Builds a parent/child tree that links the central, the enabled repeaters and the enabled
 * ordinary components, choosing links by measured signal quality and by configured limits on
 * children per parent, cascade depth and, under DIN 14675, points per zone. Signal data comes
 * either from a given SignalStoreItem or from a list of history samples, which the constructor
 * reduces to percentile values per participant and master and turns into a new store. BuildTree
 * first places repeaters level by level, then places ordinary components by tree scoring or by a
 * fewest-candidates-first rule, and returns the root nodes. Apply writes the resulting links back
 * into the components and the store. Per-zone counters are reset at the start of BuildTree and
 * grow as ordinary components are assigned, so the limit checks see the run's own assignments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace TELVENIA.Device
{
    /// <summary>
    /// Thresholds, limits and norm are read once in the constructor, so later parameter changes do
    /// not reach them. The cross-zone flag and the scoring parameters are read on every call.
    /// </summary>
    public class TreeBuilder
    {
        /// <summary>
        /// One record per parent scored for a component by ScoreParent. Records are only collected
        /// while Scores is set to a list.
        /// </summary>
        public class ScoreInfo
        {
            public TreeNode Component { get; set; }
            public TreeNode Parent { get; set; }
            public decimal Score { get; set; }
        }

        /// <summary>
        /// Signal lookups read this store directly and use, for each pair, the channel that
        /// SignalStoreItem.GetWorstChannel picks.
        /// </summary>
        public TreeBuilder(Base a_device, SignalStoreItem a_ssi)
            : this(a_device)
        {
            Signals = a_ssi;
            mUseSignalStore = true;
            mSignalHistoryAggregates = null;
        }

        /// <summary>
        /// The aggregates must exist before GenerateSignalStoreFromHistoryAggregates runs, because
        /// that method iterates them. With mUseSignalStore false, all lookups read the aggregates,
        /// and the generated store only serves the null check in BuildTree and the updates in
        /// Apply.
        /// </summary>
        public TreeBuilder(Base a_device, List<SignalHistoryValue> a_signal_history)
            : this(a_device)
        {
            Signals = null;
            mUseSignalStore = false;
            mSignalHistoryAggregates = CalculateSignalHistoryValues(a_signal_history);
            GenerateSignalStoreFromHistoryAggregates();
        }

        /// <summary>
        /// a_device must be non-null, since its parameters are read here. Scores starts as null, so
        /// no score records are kept until a caller assigns a list.
        /// </summary>
        private TreeBuilder(Base a_device)
        {
            Scores = null;
            Device = a_device;

            // Cache the parameters we'll require frequently in tree generation
            mDbcLow = Device.Parameters.GetParameter<Parameter.RadioNetwork.RequiredSignalNoiseDifferenceLow>().CastedValue;
            mDbcMid = Device.Parameters.GetParameter<Parameter.RadioNetwork.RequiredSignalNoiseDifferenceMid>().CastedValue;
            mAutomaticPerZone = new Dictionary<Zone, int>();
            mManualPerZone = new Dictionary<Zone, int>();
            mMaxChildren = Device.Parameters.GetParameter<Parameter.System.MaxChildren>().CastedValue;
            mMaxCascades = Device.Parameters.GetParameter<Parameter.StartingOperation.MaxCascades>().CastedValue;
            mNorm = Device.Parameters.GetParameter<Parameter.System.Norm>().CodeValue;

            // Cache enabled only components
            mEnabledOrdinary = Device.Components.Ordinary.Where(o => o.Enabled).ToList();
            mEnabledRepeaters = Device.Components.Repeaters.Where(r => r.Enabled).ToList();
        }
        // Tests the generic conditions for assigning comp as a child of par
        public bool CheckPrequisites(Component comp, IParent par)
        {
            // Repeater may not become its own parent
            if (comp == par) { return false; }

            // Bidirectional signal must be present
            if (GetComponentPairSignalClass(comp, par) < Types.SignalNoisePair.SignalClass.Low) { return false; }

            // The central accepts children from every zone
            if (par is Components.CentralComponent) { }
            else
            {
                // Is connection allowed between those zones?
                if (!Device.Parameters.GetParameter<Parameter.StartingOperation.CrossZoneRepeaters>().CastedValue)
                {
                    // Cross zone repeaters disabled, check that both components have the same zone
                    if (comp.Zone != null && comp.Zone != par.Zone) { return false; }
                }
            }

            // Reached only when comp is not par, the pair's signal class is at least Low, and the
            // zone rule passes: par is the central, cross-zone repeaters are allowed, comp has no
            // zone, or both zones match.
            return true;
        }

        /// <summary>
        /// Adds the count-dependent limits to the generic prerequisites. numChildren and level come
        /// from the caller, either from the live model or from a tree node under construction.
        /// Example with mMaxCascades = 3: a parent at level 2 may take a child, because 2 + 1 is
        /// not above 3, but a parent at level 3 may not. The central is exempt from the
        /// mMaxChildren limit.
        /// </summary>
        private bool CheckAssignment(Component comp, IParent par, int numChildren, int level)
        {
            // Test the generic prequisites which are not depending on any specific number of
            // children or cascades
            if(!CheckPrequisites(comp, par)) { return false; }

            // Central parent may have multiple children,
            // other devices can have only maxChildren children
            if (par is Components.CentralComponent) { }
            else { if (numChildren >= mMaxChildren) { return false; } }

            // Does assignment exceed cascade limit?
            // +1 because child is on level + 1
            if (level + 1 > mMaxCascades) { return false; }

            // DIN 14675 Zone count
            if (mNorm == Parameter.System.Norm.NormCode.DIN14675)
            {
                // HFM and MCP count as manual points and everything else as automatic. A zone may
                // hold at most 10 manual or 32 automatic points, and never both kinds. Counts come
                // only from assignments made in the current BuildTree run. A null zone reads as 0,
                // so components without a zone always pass. Example: a zone already holding 10
                // manual points rejects an 11th HFM, and a zone holding any automatic point
                // rejects every MCP.
                if (comp is Components.HFM || comp is Components.MCP)
                {
                    // Is KMZ-Limit exceeded?
                    if (GetPointsPerZone(comp.Zone, true) >= 10) { return false; }

                    // Zone already holds automatic points?
                    if (GetPointsPerZone(comp.Zone, false) > 0) { return false; }
                }
                else
                {
                    // Is LMZ-Limit exceeded?
                    if (GetPointsPerZone(comp.Zone, false) >= 32) { return false; }

                    // Zone already holds manual points?
                    if (GetPointsPerZone(comp.Zone, true) > 0) { return false; }

                }
            }

            // Assignment OK?
            return true;
        }

        /// <summary>
        /// Checks against the live component model: counts the enabled children currently linked to
        /// par and uses par.Level. The zone counters still hold the values left by the last
        /// BuildTree run, or are empty if none has run.
        /// </summary>
        public bool CheckAssignment(Component comp, IParent par)
        {
            List<Component> children = Device.Components.GetChildren(par).Where(c => c.Enabled).ToList();
            return CheckAssignment(comp, par, children.Count, par.Level);
        }

        /// <summary>
        /// Checks against the tree under construction, so the child count and level include
        /// assignments made so far in this build. par.Component must implement IParent for the
        /// cast.
        /// </summary>
        public bool CheckAssignment(TreeNode comp, TreeNode par)
        {
            return CheckAssignment(comp.Component, (IParent)par.Component, par.NumChildren, par.Level);
        }

        /// <summary>
        /// Places repeaters first and ordinary components second, because only reachable repeaters
        /// are offered as parents to ordinary components. The returned list holds the central node,
        /// the repeaters left without a parent, and the ordinary components left without a parent.
        /// Throws ArgumentNullException when Device or Signals is null.
        /// </summary>
        public System.Collections.Generic.List<TreeNode> BuildTree(bool reassignOrdinary, bool reassignRepeaters)
        {
            // Device and signals are required
            if (Device == null || Signals == null) { throw new ArgumentNullException(); }

            // Reset the points per zone dict
            mAutomaticPerZone.Clear();
            // Clearing here makes the DIN zone limits count only the assignments made in this run.
            mManualPerZone.Clear();

            Parameter.StartingOperation.TreeBuilderAlgorithm.Algorithm algorithm = Device.Parameters.GetParameter<Parameter.StartingOperation.TreeBuilderAlgorithm>().CastedValue;
            // Default falls back to the signal-sorted, central-preferring rule.
            if (algorithm == Parameter.StartingOperation.TreeBuilderAlgorithm.Algorithm.Default) { algorithm = Parameter.StartingOperation.TreeBuilderAlgorithm.Algorithm.SortByNumParentsAbsoluteSignalPreferCentral; }
            // The two SortByNumParentsAbsoluteSignal variants select by best signal, and only the
            // PreferCentral variant also favours the central. Since Default maps to PreferCentral,
            // both flags are true in that case. For TreeScoring both flags are false, so its
            // repeaters are placed first-fit and its ordinary components are placed by score.
            bool assignToBestSignal = (algorithm == Parameter.StartingOperation.TreeBuilderAlgorithm.Algorithm.SortByNumParentsAbsoluteSignal) || (algorithm == Parameter.StartingOperation.TreeBuilderAlgorithm.Algorithm.SortByNumParentsAbsoluteSignalPreferCentral);
            bool preferCentral = (algorithm == Parameter.StartingOperation.TreeBuilderAlgorithm.Algorithm.SortByNumParentsAbsoluteSignalPreferCentral);

            // Root contains central
            TreeNode rootNode = new TreeNode((Component)Device.CentralParent);

            // After the repeater step, unreachable holds repeaters without a parent, which are
            // returned as roots.
            List<TreeNode> unreachable;
            // reachable holds repeaters that may act as parents for ordinary components.
            List<TreeNode> reachable;

            // Now for the repeaters. Try to get as many repeaters connected as possible by first connecting
            // repeaters that are reachable and wire the others later

            // First assign repeaters to central level
            if (reassignRepeaters)
            {
                // Every enabled repeater starts out unassigned. BuildRepeaterTree removes each
                // repeater it places from this same list, so afterwards the list holds only those
                // left without a parent.
                unreachable = mEnabledRepeaters.Select(r => new TreeNode(r)).ToList();
                reachable = BuildRepeaterTree(rootNode, unreachable, assignToBestSignal, preferCentral);
            }
            else
            {
                // Existing repeater links are kept, and the component's Reachable flag decides the
                // group.
                unreachable = new List<TreeNode>();
                reachable = new List<TreeNode>();

                // First make all nodes possible as parents and sort them into both groups
                var repeaterToParent = new Dictionary<Component, TreeNode>();
                // The central
                repeaterToParent.Add((Component)Device.CentralParent, rootNode);

                {
                    // First add all repeaters to the dict as potential parents
                    TreeNode reep;
                    // All nodes must exist before any link is resolved, because a repeater's
                    // parent may appear later in the list. The dictionary maps each component to
                    // its node for the second pass.
                    foreach (var rep in mEnabledRepeaters)
                    {
                        reep = new TreeNode(rep);
                        repeaterToParent.Add(rep, reep);
                        if (rep.Reachable)
                        {
                            reachable.Add(reep);
                        }
                        else
                        {
                            unreachable.Add(reep);
                        }
                    }

                    // Now assign all parents to all childs

                    foreach (var rep in mEnabledRepeaters)
                    {
                        // rep.Parent must be the central or another enabled repeater. Otherwise it
                        // is not a key in the dictionary and the indexer throws
                        // KeyNotFoundException.
                        if (rep.Reachable)
                        {
                            // Reachables as childs of their parents
                            repeaterToParent[rep].Parent = repeaterToParent[(Component)rep.Parent];
                        }
                        else
                        {
                            // unreachables should not be checked yet
                            repeaterToParent[rep].Parent = null;
                        }
                    }
                }
            }

            // Fresh nodes with no parent. The branches below either link them or leave them in
            // this list, which then becomes part of the roots.
            List<TreeNode> ordinary = mEnabledOrdinary.Select(c => new TreeNode(c)).ToList();

            {
                // Now reassign all components based on the reachable parents

                if (reassignOrdinary)
                {
                    // Unreachable repeaters are not offered as parents here, so new links only
                    // hang below the central's connected tree.
                    List<TreeNode> parents = new List<TreeNode>();

                    parents.Add(rootNode);
                    parents.AddRange(reachable);

                    // Both builders remove each node they assign from ordinary. Whatever remains
                    // afterwards is returned as a root.
                    if (algorithm == Parameter.StartingOperation.TreeBuilderAlgorithm.Algorithm.TreeScoring)
                    {
                        // TreeScorings
                        BuildComponentTreeByTreeScoring(parents, ordinary);
                    }
                    else
                    {
                        BuildComponentTreeByNumParents(parents, ordinary, assignToBestSignal, preferCentral);
                    }
                }
                else
                {
                    // Keep the existing parent links of ordinary components
                    List<TreeNode> parents = new List<TreeNode>();

                    // Unreachable repeaters are included here so that ordinary components keep
                    // their existing links even to repeaters that end up as roots.
                    parents.Add(rootNode);
                    parents.AddRange(reachable);
                    parents.AddRange(unreachable);

                    // ToList iterates over a copy so that nodes can be removed from ordinary
                    // inside the loop. A component whose parent has no node here, for example a
                    // null parent or a disabled repeater, stays in ordinary and becomes a root.
                    // The zone counters are not updated on this path.
                    foreach (TreeNode o in ordinary.ToList())
                    {
                        TreeNode par = parents.FirstOrDefault(p => p.Component == (Component)o.Component.Parent);
                        if (par != null)
                        {
                            o.Parent = par;
                            ordinary.Remove(o);
                        }
                    }
                }

                
                {
                    // Return tree roots, which are central, unreachable repeaters and direct assigned
                    // components
                    List<TreeNode> roots = new List<TreeNode>();

                    // The central is always the first root. Apply gives every root, including the
                    // central, a null parent.
                    roots.Add(rootNode);
                    roots.AddRange(unreachable);
                    roots.AddRange(ordinary);

                    return roots;
                }
            }
        }

        /// <summary>
        /// Starts the level-by-level placement at level 0, with the central's node as the only
        /// parent.
        /// </summary>
        private List<TreeNode> BuildRepeaterTree(TreeNode rootNode, List<TreeNode> unassigned, bool assignToBestSignal, bool preferCentral)
        {
            return BuildRepeaterTree(new List<TreeNode>() { rootNode }, unassigned, 0, assignToBestSignal, preferCentral);
        }

        /// <summary>
        /// Each call tries to attach every unassigned repeater to one of the current level's
        /// parents. The repeaters it attaches become the parents for the next call at level + 1.
        /// The cascade limit is checked once per level. Example with mMaxCascades = 2: level 0
        /// attaches to the central, level 1 attaches to those repeaters, and the level 2 call
        /// returns an empty list immediately.
        /// </summary>
        private List<TreeNode> BuildRepeaterTree(List<TreeNode> parents, List<TreeNode> unassigned, int level, bool assignToBestSignal, bool preferCentral)
        {
            // Cascade limit exceeded = no assignment
            if (level + 1> mMaxCascades) { return new List<TreeNode>(); }

            List<TreeNode> newlyAssigned = new List<TreeNode>();

            // The central can only be found at level 0, since later calls pass repeaters as
            // parents. The prefer-central shortcut therefore only acts in the first pass.
            TreeNode centralNode = parents.FirstOrDefault((p) => (p.Component == Device.CentralComponent));

            foreach (TreeNode n in unassigned)
            {
                bool assigned = false;

                if (preferCentral && (centralNode != null))
                {
                    // Do we have a direct signal to central?
                    Types.SignalNoisePair p = GetComponentPairSignals(n.Component, Device.CentralParent);

                    if (p != null)
                    {
                        // The SNR is cast to int and compared with the mid threshold, the same
                        // comparison the ordinary-component builder uses to prefer the central.
                        if ((int)p.SNR >= mDbcMid)
                        {
                            // Take central node as parent
                            n.Parent = centralNode;
                            newlyAssigned.Add(n);
                            assigned = true;
                        }
                    }
                }

                if (!assigned)
                {
                    if (assignToBestSignal)
                    {
                        Dictionary<TreeNode, Types.SignalStrength> parentSignals = new Dictionary<TreeNode, Types.SignalStrength>();
                        // Only parents passing the prerequisites are candidates. Each candidate's
                        // SNR is collected so the list can be sorted by it.
                        List<TreeNode> sortable = parents.Where(p => CheckPrequisites(n.Component, (IParent)p.Component)).ToList();

                        // Retrieve signal strength from all possible parents
                        foreach (TreeNode par in sortable)
                        {
                            Types.SignalNoisePair p = GetComponentPairSignals(n.Component, (IParent)par.Component);
                            if (p != null)
                            {
                                parentSignals.Add(par, p.SNR);
                            }
                        }

                        // Negating CompareTo sorts in descending order, so the strongest SNR comes
                        // first. Example: candidates with SNR 12 and 8 are ordered 12, then 8, and
                        // the 12 parent is chosen.
                        sortable.Sort(delegate(TreeNode pa, TreeNode pb) { return -(parentSignals[pa].CompareTo(parentSignals[pb])); });
                        TreeNode bestParent = sortable.FirstOrDefault();

                        if (bestParent != null)
                        {
                            n.Parent = bestParent;
                            newlyAssigned.Add(n);
                        }
                    }
                    else
                    {
                        // First fitting parent
                        foreach (TreeNode parent in parents)
                        {
                            if (CheckPrequisites(n.Component, (IParent)parent.Component))
                            {
                                n.Parent = parent;
                                newlyAssigned.Add(n);
                                break;
                            }
                        }
                    }
                }
            }

            // Remove all newly assigned components from the unassigned list
            foreach (TreeNode a in newlyAssigned)
            {
                // This removal changes the caller's list. BuildTree relies on it to leave only
                // unplaced repeaters in unreachable.
                unassigned.Remove(a);
            }

            // Not all components assigned and new repeaters added
            if (newlyAssigned.Count() > 0 && unassigned.Count() > 0)
            {
                // Recursion continues only while a level placed something and repeaters remain, so
                // a level that places nothing ends the descent. The result collects the placements
                // of all levels.
                newlyAssigned.AddRange(BuildRepeaterTree(newlyAssigned, unassigned, level + 1, assignToBestSignal, preferCentral));
            }

            return newlyAssigned;
        }

        // Calculates the score for the parent and puts it into the TreeNodes storage
        private decimal ScoreParent(TreeNode parent, TreeNode component)
        {
            // A failing pair scores 0 and is neither stored nor recorded.
            if (!CheckPrequisites(component.Component, (IParent)parent.Component)) { return 0.0M; }

            decimal startScore = Device.Parameters.GetParameter<Parameter.StartingOperation.TreeBuilderStartScore>().CastedValue;
            decimal centralBonus = Device.Parameters.GetParameter<Parameter.StartingOperation.TreeBuilderCentralBonus>().CastedValue;
            decimal goodSignalBonus = Device.Parameters.GetParameter<Parameter.StartingOperation.TreeBuilderGoodSignalBonus>().CastedValue;
            decimal numChildrenWeight = Device.Parameters.GetParameter<Parameter.StartingOperation.TreeBuilderNumChildrenWeight>().CastedValue;
            decimal numCascadeWeight = Device.Parameters.GetParameter<Parameter.StartingOperation.TreeBuilderNumCascadeWeight>().CastedValue;

            decimal score = startScore;

            // Central bonus
            if (parent.Component is Components.CentralComponent) { score *= centralBonus; }
            else
            {
                // NumChildren weight
                decimal numChildrenScore = parent.NumChildren;
                // The decimal cast keeps the fraction. Callers only score parents that passed
                // CheckAssignment, where NumChildren is below mMaxChildren, so the flipped value
                // stays above 0.5.
                numChildrenScore /= (decimal)mMaxChildren;
                // Flip the score, since more children are worse
                numChildrenScore = 1.5M - numChildrenScore;

                // And the weight
                numChildrenScore += numChildrenWeight;

                score *= numChildrenScore;
            }

            // Num cascades weight, counting the level of the child
            decimal numCascadesScore = parent.Level + 1.0M;
            // The same CheckAssignment filter guarantees Level + 1 ≤ mMaxCascades, so the divisor
            // is at least 1 and the flipped value lies between 0.5 and just under 1.5.
            numCascadesScore /= mMaxCascades;
            // Flip the score
            numCascadesScore = 1.5M - numCascadesScore;
            // And the weight. 
            numCascadesScore += numCascadeWeight;
            
            score *= numCascadesScore;

            if (GetComponentPairSignalClass(component.Component, (IParent)parent.Component) == Types.SignalNoisePair.SignalClass.High) { score *= goodSignalBonus; }

            // Store the score!
            component.Scores[parent] = score;

            // And add it to the score infos, if anyone needs them
            if (Scores != null)
            {
                // Every call appends a record, so a pair scored more than once appears more than
                // once.
                Scores.Add(new ScoreInfo() { Component = component, Parent = parent, Score = score });
            }

            return score;
        }

        /// <summary>
        /// Null by default. A caller assigns a list to collect a ScoreInfo for every scored pair.
        /// </summary>
        public List<ScoreInfo> Scores { get; set; }

        /// <summary>
        /// Greedy in list order: each node takes its best-scoring compatible parent at that moment.
        /// Because scores depend on the parent's current child count, earlier placements lower the
        /// scores a parent gets later. Nodes with no compatible parent stay in unassigned.
        /// </summary>
        private List<TreeNode> BuildComponentTreeByTreeScoring(List<TreeNode> parents, List<TreeNode> unassigned)
        {
            List<TreeNode> newlyAssigned = new List<TreeNode>();

            foreach (TreeNode n in unassigned)
            {
                // The query is deferred, so both Count() and the ordering run CheckAssignment
                // again for each parent.
                var compatibleParents = parents.Where(p => CheckAssignment(n, p));
                if (compatibleParents.Count() == 0) { continue; }
                // OrderBy is stable and ascending, and Reverse puts the highest score first. Among
                // tied parents, the one later in the parents list wins. Example: central and a
                // repeater both scoring 150, with the repeater listed after the central, gives the
                // repeater.
                var orderedCompatibleParents = compatibleParents.OrderBy(p => ScoreParent(p, n));
                var bestMatch = orderedCompatibleParents.Reverse();

                // Select the first match, which should have the highest score
                n.Parent = bestMatch.First();

                // Add the new node now occupying slots
                newlyAssigned.Add(n);

                Component c = n.Component;
                // The counter is updated right after assignment, so the DIN checks for the
                // following nodes see this point.
                IncPointsPerZone(c.Zone, ((c is Components.HFM) || (c is Components.MCP)));
            }

            // Removal happens after the loop, because the list cannot change while foreach is
            // iterating it.
            foreach (TreeNode a in newlyAssigned)
            {
                unassigned.Remove(a);
            }

            return newlyAssigned;
        }

        private List<TreeNode> BuildComponentTreeByNumParents(List<TreeNode> parents, List<TreeNode> unassigned, bool assignToBestSignal, bool preferCentral)
        {
            // Assign the components with the fewest possible parents first,
            // so as few components as possible end up without a parent.

            /* Eingabe:
             * 
             *  A [R1, R2, C]
             *  B [C]
             *  C [R1, R2, C]
             * 
             *  Durchgang: Es müssen 2 Player eingeordnet werden. 
             *  A: kann in R1, R2, C eingeordnet werden
             *  B: kann nur in C eingeordnet werden
             *  Zuerst muss also B als Eingeordneter Player gelten.
             *  
             *  Anzahl möglicher Parents:
             *  A: 3
             *  B: 1
             * 
             * *******/

            List<TreeNode> newlyAssigned = new List<TreeNode>();
            // Nodes found to have no candidate are skipped in later rounds but stay in unassigned,
            // so BuildTree returns them as roots.
            List<TreeNode> unassignable = new List<TreeNode>();

            // Each round either assigns exactly one node or marks every node without candidates as
            // unassignable. Either way the number still under consideration drops by at least one,
            // so the initial count is enough rounds. Candidates are recomputed each round because
            // each assignment changes child counts and zone counters.
            for (int i = 0, c = unassigned.Count; i < c; ++i)
            {
                // All unassigned components
                var unSorted = unassigned.Except(unassignable);

                // Nothing left to assign
                if (unSorted.Count() == 0) { break; }

                // Count all possible parents in this run for every child
                List<TreeNodeParents> numPar = unSorted.Select(u => new TreeNodeParents(
                    // Query compatible parents for this tree node
                    u,
                    parents.Where(p => CheckAssignment(u, p)).ToList()
                )).ToList();

                // These are the nodes that currently have no compatible parent.
                var onlyPoss = numPar.Where(pp => pp.Parents.Count == 0).Select(pp => pp.Node).ToList();

                if (onlyPoss.Count > 0)
                {
                    foreach (var unPossComp in onlyPoss)
                    {
                        // A node, which has no possible parents, stay as it is
                        unPossComp.Parent = null;
                        unassignable.Add(unPossComp);
                    }
                }
                else
                {
                    // Nodes with the fewest possible parents are on top!
                    numPar.Sort(delegate(TreeNodeParents pp1, TreeNodeParents pp2) { return pp1.Parents.Count.CompareTo(pp2.Parents.Count); });

                    // This is the tree node with the smallest possible head count
                    TreeNodeParents minPar = numPar.First();

                    // Now everything depends on prefering great signals
                    TreeNode bestParent = null;
                    if (assignToBestSignal)
                    {
                        // Only candidates with known signal values get an entry.
                        Dictionary<TreeNode, Types.SignalStrength> currentSignals = new Dictionary<TreeNode, Types.SignalStrength>();
                        foreach (var par in minPar.Parents)
                        {
                            Types.SignalNoisePair spa = GetComponentPairSignals(minPar.Node.Component, (IParent)par.Component);
                            if (spa != null)
                            {
                                currentSignals[par] = spa.SNR;
                            }
                        }

                        // The central is only taken when it is among this node's candidates with a
                        // known SNR that reaches the mid threshold, since currentSignals only
                        // holds candidates.
                        if (preferCentral)
                        {
                            // Is the central compatible with the component and has a great signal?
                            TreeNode centralComp = parents.FirstOrDefault(n => n.Component == Device.CentralComponent);

                            // Prefer central only if we have a central connection

                            if ((centralComp != null) &&
                                currentSignals.ContainsKey(centralComp) &&
                                ((int)currentSignals[centralComp] >= mDbcMid))
                            {
                                bestParent = centralComp;
                            }
                        }

                        // Go this way if either we don't want to prefer central or central failed
                        if (bestParent == null)
                        {
                            // Comparing pp2 with pp1 sorts in descending order, so the strongest
                            // candidate comes first.
                            minPar.Parents.Sort(delegate(TreeNode pp1, TreeNode pp2) { return currentSignals[pp2].CompareTo(currentSignals[pp1]); });
                            bestParent = minPar.Parents.First();
                        }
                    }
                    else
                    {
                        // The shared parents list is reordered here. minPar.Parents was already
                        // built from the old order, so the central's new position shows in
                        // candidate lists built in later rounds.
                        if (preferCentral)
                        {
                            // Is the central compatible at all?
                            TreeNode centralComp = parents.FirstOrDefault(n => n.Component == Device.CentralComponent);
                            if (centralComp != null)
                            {
                                // Move central to front

                                parents.Remove(centralComp);
                                parents.Insert(0, centralComp);
                            }
                        }

                        // At every parent we look at the signal quality
                        foreach (var cc in minPar.Parents.ToList())
                        {
                            // Takes the first candidate, in candidate order, whose link has a High
                            // signal class.
                            if (GetComponentPairSignalClass(minPar.Node.Component, (IParent)cc.Component) == Types.SignalNoisePair.SignalClass.High)
                            {
                                bestParent = cc;
                                break;
                            }
                        }

                        // If the connection didn't find a perfect signal, the first possible parent is chosen
                        if (bestParent == null)
                        {
                            bestParent = minPar.Parents.First();
                        }
                    }

                    // The node is removed from unassigned directly, so it drops out of the next
                    // round's candidate search.
                    minPar.Node.Parent = bestParent;
                    newlyAssigned.Add(minPar.Node);
                    unassigned.Remove(minPar.Node);

                    Component comp = minPar.Node.Component;
                    // Updates the DIN zone counters so later rounds see this point.
                    IncPointsPerZone(comp.Zone, ((comp is Components.HFM) || (comp is Components.MCP)));
                }

            }

            return newlyAssigned;
        }

        /// <summary>
        /// Writes each root's subtree to the console, depth first, indenting two spaces per level.
        /// </summary>
        public void PrintTree(List<TreeNode> roots)
        {
            foreach (TreeNode r in roots)
            {
                PrintTree(r, 0);
            }
        }

        public void PrintTree(TreeNode node, int level)
        {
            System.Console.WriteLine("".PadLeft(level * 2, ' ') + node.Component.FullName);

            foreach (TreeNode n in node.Children)
            {
                PrintTree(n, level + 1);
            }
        }

        /// <summary>
        /// Every root, including the central, is applied with a null parent, and each subtree is
        /// written below it.
        /// </summary>
        public void Apply(List<TreeNode> roots)
        {
            foreach (TreeNode r in roots)
            {
                Apply(r, null);
            }
        }

        /// <summary>
        /// Pre-order: a node's link is written before its children, which then take this node's
        /// component as their parent. When the link's signal pair is known, it becomes both the
        /// reference and the current pair. Otherwise the component's existing pairs are left
        /// unchanged.
        /// </summary>
        public void Apply(TreeNode node, IParent parent)
        {
            node.Component.Parent = parent;
            if (Signals != null)
            {
                Signals.SetParent(node.Component, parent);
            }

            if(parent != null)
            {
                Types.SignalNoisePair pair = GetComponentPairSignals(node.Component, parent);
                if (pair != null)
                {
                    node.Component.ReferenceSignalNoisePair = pair;
                    node.Component.CurrentSignalNoisePair = pair;
                }
            }

            foreach (TreeNode n in node.Children)
            {
                Apply(n, (IParent)node.Component);
            }
        }

        /// <summary>
        /// Both a null zone and a zone not yet counted read as 0.
        /// </summary>
        private int GetPointsPerZone(Zone zone, bool manual)
        {
            if (zone == null) { return 0; }

            Dictionary<Zone, int> points = manual ? mManualPerZone : mAutomaticPerZone;

            if (points.ContainsKey(zone))
            {
                return points[zone];
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Null zones are never counted, which keeps components without a zone clear of the DIN
        /// limits.
        /// </summary>
        private void IncPointsPerZone(Zone zone, bool manual)
        {
            if (zone == null) { return; }

            Dictionary<Zone, int> points = manual ? mManualPerZone : mAutomaticPerZone;

            if (points.ContainsKey(zone))
            {
                points[zone]++;
            }
            else
            {
                points.Add(zone, 1);
            }
        }

        // Returns the SignalNoisePair for two participants in both directions
        // If there is no known combination, null is returned
        private Types.SignalNoisePair GetComponentPairSignals(Component a_participant, IParent a_master)
        {
            // In store mode, the pair from the channel chosen by SignalStoreItem.GetWorstChannel
            // is used. In history mode, the median aggregate is used. If neither source applies,
            // the result is null.
            if ((mUseSignalStore) && (Signals != null))
            {
                Dictionary<Types.Channel, Types.SignalNoisePair> pairs = Signals.GetComponentData(a_participant, a_master);

                if (pairs == null)
                {
                    return null;
                }
                else
                {
                    // A null Value in the chosen entry means no usable pair, so null is returned.
                    KeyValuePair<Types.Channel, Types.SignalNoisePair> worst = SignalStoreItem.GetWorstChannel(pairs);
                    if (worst.Value == null)
                    {
                        return null;
                    }
                    else
                    {
                        return worst.Value;
                    }
                }
            }
            else if ((!mUseSignalStore) && (mSignalHistoryAggregates != null))
            {
                // Aggregates are keyed by LogId, converted from the component ids used when they
                // were built.
                if (!mSignalHistoryAggregates.ContainsKey((Types.LogId)a_participant.Id))
                {
                    return null;
                }

                var participantSignals = mSignalHistoryAggregates[(Types.LogId)a_participant.Id];
                if (!participantSignals.ContainsKey((Types.LogId)a_master.Id))
                {
                    return null;
                }

                var masterSignals = participantSignals[(Types.LogId)a_master.Id];
                // Item1 holds the 50th-percentile pair.
                return masterSignals.Item1;
            }

            return null;
        }

        private Types.SignalNoisePair.SignalClass GetComponentPairSignalClass(Component a_participant, IParent a_master)
        {
            // Mirrors GetComponentPairSignals but returns the class, using the cached low and mid
            // thresholds. Unknown pairs give None, which fails the Low check in CheckPrequisites.
            if ((mUseSignalStore) && (Signals != null))
            {
                Dictionary<Types.Channel, Types.SignalNoisePair> pairs = Signals.GetComponentData(a_participant, a_master);

                if (pairs == null)
                {
                    return Types.SignalNoisePair.SignalClass.None;
                }
                else
                {
                    KeyValuePair<Types.Channel, Types.SignalNoisePair> worst = SignalStoreItem.GetWorstChannel(pairs);
                    if (worst.Value == null)
                    {
                        return Types.SignalNoisePair.SignalClass.None;
                    }
                    else
                    {
                        return worst.Value.GetSignalClass(mDbcLow, mDbcMid);
                    }
                }
            }
            else if ((!mUseSignalStore) && (mSignalHistoryAggregates != null))
            {
                if (!mSignalHistoryAggregates.ContainsKey((Types.LogId)a_participant.Id))
                {
                    return Types.SignalNoisePair.SignalClass.None;
                }

                var participantSignals = mSignalHistoryAggregates[(Types.LogId)a_participant.Id];
                if (!participantSignals.ContainsKey((Types.LogId)a_master.Id))
                {
                    return Types.SignalNoisePair.SignalClass.None;
                }

                var masterSignals = participantSignals[(Types.LogId)a_master.Id];
                // Item2 is classified from the 20th-percentile pair. Its SNR is never above the
                // median's, so the class can be lower than the median pair would give.
                return masterSignals.Item2;
            }

            return Types.SignalNoisePair.SignalClass.None;
        }

        /// <summary>
        /// First groups the samples by target and then by master. It then keeps only targets that
        /// are ordinary components and masters listed in Device.Components.Parents, and drops
        /// samples for any other target or master.
        /// </summary>
        private Dictionary<Types.LogId, Dictionary<Types.LogId, Tuple<Types.SignalNoisePair, Types.SignalNoisePair.SignalClass>>> CalculateSignalHistoryValues(List<SignalHistoryValue> a_history)
        {
            var tempResults = new Dictionary<Types.LogId, Dictionary<Types.LogId, List<SignalHistoryValue>>>();

            // Sort signal histories into their containers
            foreach (var value in a_history)
            {
                var master = value.Master;
                var participant = value.Target;

                if (!tempResults.ContainsKey(participant))
                {
                    tempResults[participant] = new Dictionary<Types.LogId, List<SignalHistoryValue>>();
                }
                var participantSignals = tempResults[participant];

                if (!participantSignals.ContainsKey(master))
                {
                    participantSignals[master] = new List<SignalHistoryValue>();
                }
                var masterSignals = participantSignals[master];

                masterSignals.Add(value);
            }

            // Calculate the 50% and 20% SNRs
            var results = new Dictionary<Types.LogId, Dictionary<Types.LogId, Tuple<Types.SignalNoisePair, Types.SignalNoisePair.SignalClass>>>();

            foreach (var component in Device.Components.Ordinary)
            {
                if (tempResults.ContainsKey((Types.LogId)component.Id))
                {
                    var participantValues = tempResults[(Types.LogId)component.Id];
                    results[(Types.LogId)component.Id] = new Dictionary<Types.LogId, Tuple<Types.SignalNoisePair, Types.SignalNoisePair.SignalClass>>();
                    var componentSignals = results[(Types.LogId)component.Id];

                    foreach (var master in Device.Components.Parents)
                    {
                        if (participantValues.ContainsKey((Types.LogId)master.Id))
                        {
                            var values = participantValues[(Types.LogId)master.Id];
                            // Both percentiles come from the same sample list, which is never
                            // empty here because a list only exists once a sample has been added
                            // to it.
                            var SignalNoisePair = CalculatePercentile(values, 0.5);
                            var lowerSignalNoisePair = CalculatePercentile(values, 0.2);
                            componentSignals[(Types.LogId)master.Id] = new Tuple<Types.SignalNoisePair, Types.SignalNoisePair.SignalClass>(SignalNoisePair, lowerSignalNoisePair.GetSignalClass(mDbcLow, mDbcMid));
                        }

                    }
                }
            }

            return results;
        }

        // Percentile helper: The value of 0.25 will return you the sample that 25% of all samples are below
        private Types.SignalNoisePair CalculatePercentile(List<SignalHistoryValue> a_history, double a_percentile)
        {
            // An empty list returns null.
            int count = a_history.Count;
            if (count == 0)
            {
                return null;
            }

            var temp = a_history.Select((rssi) => { return new Types.SignalNoisePair(rssi.Signal, rssi.Noise); });
            var sortedSNRs = temp.OrderBy(snp => snp.SNR).ToList();

            if (a_percentile <= 0.0)
            {
                return sortedSNRs.First();
            }
            else if (a_percentile >= 1.0)
            {
                return sortedSNRs.Last();
            }
            else
            {
                // Example: with 10 samples, 0.5 gives (9.5 × 0.5) = 4.75, so index 4, and 0.2
                // gives 1.9, so index 1. For percentiles below 1 the index always stays below
                // count. With one sample, every percentile gives index 0.
                int idx = (int)((count - 0.5) * a_percentile);
                return sortedSNRs[idx];
            }

        }

        /// <summary>
        /// The first noise seen for a master becomes that master's noise on channel 0. Each signal
        /// is then shifted by the difference between that noise and the sample's own noise, which
        /// keeps the gap between signal and noise. Example: a stored noise of 15 and a sample with
        /// signal 40 and noise 10 give 40 + (15 − 10) = 45, so the gap of 30 is preserved.
        /// </summary>
        private void GenerateSignalStoreFromHistoryAggregates()
        {
            Signals = new SignalStoreItem(Strings.TreeBuilder_SignalStoreFromHistoryName);

            foreach (var participantPair in mSignalHistoryAggregates)
            {
                var participant = Device.Components[participantPair.Key];

                foreach (var masterPair in participantPair.Value)
                {
                    var master = (IParent)Device.Components[masterPair.Key];

                    var currentNoise = Signals.GetAverageNoise(master);
                    if (currentNoise == null)
                    {
                        currentNoise = masterPair.Value.Item1.Noise;
                        Signals.SetNoise(master, (Types.Channel)0, currentNoise);
                    }

                    int newSignalInt = ((int)masterPair.Value.Item1.Signal + ((int)currentNoise - (int)masterPair.Value.Item1.Noise));
                    Types.SignalStrength newSignal = (Types.SignalStrength)newSignalInt;

                    Signals.SetSignal(master, participant, (Types.Channel)0, newSignal);
                }
            }
        }

        public Base Device { get; set; }
        public SignalStoreItem Signals { get; set; }
        public List<TreeNode> TreeRoots { get; private set; }

        /// <summary>
        /// Signal thresholds used to classify links and as the minimum SNR for preferring the
        /// central.
        /// </summary>
        private int mDbcLow;
        private int mDbcMid;
        private uint mMaxCascades;
        private uint mMaxChildren;
        private Parameter.System.Norm.NormCode mNorm;
        /// <summary>
        /// Per-zone counts of automatic and manual points assigned in the current BuildTree run,
        /// read by the DIN 14675 checks.
        /// </summary>
        private Dictionary<Zone, int> mAutomaticPerZone;
        private Dictionary<Zone, int> mManualPerZone;
        
        private List<Component> mEnabledOrdinary;
        private List<Components.Repeater> mEnabledRepeaters;
        /// <summary>
        /// True selects the signal store for lookups, false selects mSignalHistoryAggregates.
        /// </summary>
        private bool mUseSignalStore;

        // Maps: Participant -> Master -> (SNR, Signal Class)
        private Dictionary<Types.LogId, Dictionary<Types.LogId, Tuple<Types.SignalNoisePair, Types.SignalNoisePair.SignalClass>>> mSignalHistoryAggregates;

        /// <summary>
        /// Pairs a tree node with the nodes which could become its parent.
        /// </summary>
        private class TreeNodeParents
        {
            /// <summary>
            /// The parents list is kept as the same instance, and BuildComponentTreeByNumParents
            /// sorts it in place.
            /// </summary>
            public TreeNodeParents(TreeNode node, List<TreeNode> parents)
            {
                Node = node;
                Parents = parents;
            }

            public TreeNode Node { get; private set; }
            public List<TreeNode> Parents { get; private set; }
        }
    }
}
