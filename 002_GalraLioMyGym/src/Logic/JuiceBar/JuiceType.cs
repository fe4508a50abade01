using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Logic.JuiceBar
{
    public class Apple : StorableType
    {
        public override string Id => "Fruit_01";
    }
    
    public class Banana : StorableType
    {
        public override string Id => "Fruit_02";
    }
    
    public class Orange : StorableType
    {
       public override string Id => "Fruit_03";
    }
    
    public class Coconut : StorableType
    {
        public override string Id => "Fruit_04";
    }
    
    public class Grapefruit : StorableType
    {
        public override string Id => "Fruit_05";
    }
    
    public class Pineapple : StorableType
    {
        public override string Id => "Fruit_06";
    }

    public class AppleJuice : StorableType
    {
        public override string Id => "Juice_01";
    }
    
    public class BananaJuice : StorableType
    {
        public override string Id => "Juice_02";
    }
    
    public class OrangeJuice : StorableType
    {
        public override string Id => "Juice_03";
    }
    
    public class SkinnyBlast : StorableType
    {
        public override string Id => "Juice_04";
    }
    
    public class BeautyBlast : StorableType
    {
        public override string Id => "Juice_05";
    }
    
    public class SleepySeeds : StorableType
    {
        public override string Id => "Juice_06";
    }
    
    public class FoundationOfYouth : StorableType
    {
        public override string Id => "Juice_07";
    }
    
    public class HormoneHelper : StorableType
    {
        public override string Id => "Juice_08";
    }
}
