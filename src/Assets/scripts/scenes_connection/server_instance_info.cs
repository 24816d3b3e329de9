/*
 * Server list entry UI; joining starts a client connection to the stored ip_adress_ through
 * network_manager_other.
 */
using TMPro;
using UnityEngine;

public class server_instance_info : MonoBehaviour
{
    public TMP_Text server_name_txt;
    public TMP_Text server_desc_txt;
    public TMP_Text server_info_txt;

    public string ip_adress_;
    public void call_join_server()
    {
        network_manager_other.instance.client_start(ip_adress_);
    }
}
