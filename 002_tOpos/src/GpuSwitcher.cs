using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ManagedCuda;
using tOposCore;

namespace tOpos
{
    /// <summary>
    /// Holds which graphics card the context component uses. Exactly one entry of DeviceChoice is
    /// meant to be set at a time, and it mirrors CurrentDeviceId for the menu checkmarks.
    /// </summary>
    public class GpuSwitcher
    {
        /// <summary>
        /// Choice array for gpu. Single GPU usage only. If Auto Mode chosen, best GPU will be selected
        /// </summary>
        public bool[] DeviceChoice;
        public int CurrentDeviceId;
        public bool AutoMode;
        tOposCudaCtx component;

        public GpuSwitcher()
        {
            // This constructor leaves component null, so SetAutoMode and SetCurrentGpu would throw
            // on component if called on an instance built this way.
            DeviceChoice = new bool[CoreGPU.DeviceCount];
            AutoMode = true;
            CurrentDeviceId = CoreGPU.GetBestCompatibleDeviceId();
        }

        /// <summary>
        /// Binds the switcher to its owning component, whose Message and solution are updated on
        /// every switch.
        /// </summary>
        public GpuSwitcher(tOposCudaCtx _component)
        {
            DeviceChoice = new bool[CoreGPU.DeviceCount];
            component = _component;
            AutoMode = true;
            CurrentDeviceId = CoreGPU.GetBestCompatibleDeviceId();
        }

        /// <summary>
        /// Attached to event - Set initial state and expire solver to recalculate. The user's switch from
        /// the menu also resets the context onto the auto-selected card.
        /// </summary>
        public void SetAutoMode(bool resetContext = false)
        {
            // A fresh array clears any earlier manual choice before marking the best device, so
            // only one entry is ever true.
            DeviceChoice = new bool[CoreGPU.DeviceCount];
            AutoMode = true;
            CurrentDeviceId = CoreGPU.GetBestCompatibleDeviceId();
            // This indexes DeviceChoice by device id, while SetCurrentGpu indexes by position in
            // DeviceProperties. Both match only while the dictionary keys run 0, 1, 2... in order.
            DeviceChoice[CurrentDeviceId] = true;
            component.Message = "AutoMode" + Environment.NewLine + CoreGPU.DeviceProperties[CurrentDeviceId].DeviceName;
            if (resetContext) component.Reset();
            component.ExpireSolution(true);
        }

        /// <summary>
        /// Attached to event - Set current choice and expire solver. Switch off Auto mode.
        /// </summary>
        public void SetCurrentGpu(object sender, EventArgs e)
        {
            // The menu item's tag holds its device id, so cards sharing the same name are told
            // apart and only the chosen one gets ticked.
            AutoMode = false;
            ToolStripDropDownItem item = sender as ToolStripDropDownItem;
            int counter = 0;
            foreach (KeyValuePair<int, CudaDeviceProperties> kvp in CoreGPU.DeviceProperties)
            {
                if (kvp.Key == (int)item.Tag)
                {
                    CurrentDeviceId = kvp.Key;
                    DeviceChoice[counter] = true;
                }
                else
                {
                    DeviceChoice[counter] = false;
                }
                counter++;
            } //End of foreach
            component.Message = CoreGPU.DeviceProperties[CurrentDeviceId].DeviceName;
            // Reset recreates the context on the new CurrentDeviceId before the solution is
            // expired, so the downstream GPU models rerun on the chosen card.
            component.Reset();
            component.ExpireSolution(true);
        }
    }
}
