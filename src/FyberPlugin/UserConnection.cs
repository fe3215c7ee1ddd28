/*
 * Connection kind with fixed values: wifi is 0 and three_g is 1.
 */
namespace FyberPlugin{
	public enum UserConnection{
		wifi=0,
		three_g=1
	};
}
