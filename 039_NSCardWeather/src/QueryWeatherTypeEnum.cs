// 定义命名空间为NS_CardWeather
namespace NS_CardWeather
{
    // 定义Query Weather Type枚举类型
    public enum QueryWeatherTypeEnum
    {
        QueryWeatherByIP,          // 根据IP查询天气
        QueryWeatherByAddress,     // 根据地址查询天气
        QueryWeatherNormal,        // 普通查询天气
    }

}
