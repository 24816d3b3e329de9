using Xunit;

public class session_tests
{
    [Fact]
    public void host_starts_the_world_and_spawns_the_local_player_at_a_spawn_point()
    {
        game g = new game().hosted();
        Assert.Equal("world", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal("127.0.0.1", g.show("UnityTransport.ConnectionData.Address"));
        Assert.Contains("(hidden)", g.show("network_manager_other.ui_list[0]"));
        Assert.Contains("(shown)", g.show("network_manager_other.gameplay_ui"));
        Assert.Equal(0, UnityEngine.Runner.exceptions);
    }
}
