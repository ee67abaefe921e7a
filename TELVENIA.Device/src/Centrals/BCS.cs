/*
 * Sets up a four-zone central: the constructor fills inherited collections with physical zones,
 * virtual zones tied to them and alarm groups, and gives the base a nested component with a
 * serialization constructor.
 */
using System;
using TELVENIA.Device.Components;
using System.Runtime.Serialization;

namespace TELVENIA.Device.Centrals
{

    [Serializable]
    [TypeCode(1)]
    public class BCS : Base
    {
        private const int _numZones       =  4;
        private const int _numVirtualZones = 16;
        private const int _numAlarmGroups = 16;

        #region Constructors

        public BCS() : base(new CentralComponentBCS())
        {
            for (int i = 0; i < _numZones; i++)
                PhysicalZones.Add(new PhysicalZone(i + 1));

            // Each physical zone backs four consecutive virtual zones via i / 4; for example, i =
            // 5 takes PhysicalZones[1] and is passed 10 and 5.
            for (int i = 0; i < _numVirtualZones; i++)
                VirtualZones.Add(new VirtualZone(PhysicalZones[i / _numZones], i + _numZones+1, i));

            for (int i = 0; i < _numAlarmGroups; i++)
                AlarmGroups.Add(new AlarmGroup(i));
        }

        #endregion
        
        [Serializable]
        [TypeCode(1)]
        public class CentralComponentBCS : CentralComponent
        {
            #region Constructors

            public CentralComponentBCS()
            {
            }

            /// <summary>
            /// Adds no state of its own, so the base restores everything.
            /// </summary>
            public CentralComponentBCS(SerializationInfo info, StreamingContext context) : base(info, context)
            {
            }

            #endregion
        }
    }
}
