/*
 * Stores the whole _data record as a single JSON string under the key save_data. A save can be
 * followed by a reload. A load hands the parsed record to save_manager, or asks save_manager for a
 * first save when the key doesn't exist yet.
 */
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Collections.Generic;
using Unity.Services.CloudSave;
using UnityEngine;


public static class data_manager
{
    public static async Task save_local_data_cloud(_data give_data,bool save_type)
    {  
        var data = new Dictionary<string, object>
         {
               {"save_data", JsonConvert.SerializeObject(give_data)}
         };
        Debug.Log(JsonConvert.SerializeObject(give_data));
        await CloudSaveService.Instance.Data.Player.SaveAsync(data);

        // When save_type is false, the data is reloaded from the cloud after upload, which runs
        // save_manager's load steps again.
        if (!save_type) {
            await call_load_all_data(); 
        }
    }
    public static async Task call_load_all_data()
    {
        await load_p_data();
    }
    public static async Task load_p_data()
    {
        var playerData = await CloudSaveService.Instance.Data.Player.LoadAsync(new HashSet<string> { "save_data" });

        if (playerData.TryGetValue("save_data", out var data))
        {
            _data loadData = JsonConvert.DeserializeObject<_data>(data.Value.GetAs<string>());
            save_manager.instance.main_load_func(loadData);
        }
        else
        {
            save_manager.instance.save_firstTime();
        }
    }
}
