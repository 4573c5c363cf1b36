/*
 * Turns the callback-based contact picker into a task, which completes with the value
 * ContactHelper hands back, or faults if opening the picker throws.
 */
using System;
using System.Threading.Tasks;
using LayersAppV3.Core.Service;

namespace LayersAppV3.Droid.Dependency
{
    public class ChooseContactServiceDroid : IContactService
    {
        public Task<string> PickContact()
        {
            var task = new TaskCompletionSource<string>();

            try
            {
                ContactHelper.OpenContactPicker(path => { task.SetResult(path); });
            }
            catch (Exception e)
            {
                task.SetException(e);
            }

            return task.Task;
        }
    }
}
