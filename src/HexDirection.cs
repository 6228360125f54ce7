/// <summary>
/// Numbers the six hex directions 0 to 5 counter-clockwise from E through NE, NW, W, SW to SE, and
/// maps them to names, opposites, two angle conventions and rotated directions. Outside 0 to 5,
/// Name gives "None", Opposite gives None and both angle methods give 0.
/// </summary>
public static class HexDirection
{
   public const int E = 0;
   public const int NE = 1;
   public const int NW = 2;
   public const int W = 3;
   public const int SW = 4;
   public const int SE = 5;
   public const int Count = 6;
   public const int None = 999;

   public static string Name( int direction )
   {
      switch( direction )
      {
         case E:
            return "E";
         case NE:
            return "NE";
         case NW:
            return "NW";
         case W:
            return "W";
         case SW:
            return "SW";
         case SE:
            return "SE";
         default:
            return "None";
      }
   }

   /// <summary>
   /// Each opposite is three steps round, so for 0 to 5 this equals (direction + 3) % 6.
   /// </summary>
   public static int Opposite( int direction )
   {
      switch( direction )
      {
         case E:
            return W;
         case NE:
            return SW;
         case NW:
            return SE;
         case W:
            return E;
         case SW:
            return NE;
         case SE:
            return NW;
         default:
            return None;
      }
   }

   /// <summary>
   /// Equals 180 - 60 × direction wrapped into 0 to 359: SW is 180 - 240 = -60, i.e. 300.
   /// </summary>
   public static int ToAtan2Degrees( int direction )
   {
      switch( direction )
      {
         case W:
            return 0;
         case NW:
            return 60;
         case NE:
            return 120;
         case E:
            return 180;
         case SE:
            return 240;
         case SW:
            return 300;
         default:
            return 0;
      }
   }

   /// <summary>
   /// Equals 90 - 60 × direction wrapped into 0 to 359: NW is 90 - 120 = -30, i.e. 330.
   /// </summary>
   public static int ToUnityDegrees( int direction )
   {
      switch( direction )
      {
         case W:
            return 270;
         case NW:
            return 330;
         case NE:
            return 30;
         case E:
            return 90;
         case SE:
            return 150;
         case SW:
            return 210;
         default:
            return 0;
      }
   }
   
   public static int Rotate( int direction, int stepCount )
   {
      direction += stepCount;
      // Negative sums are lifted by whole turns before the modulo, so Rotate(E, -1) is -1 + 6 = 5
      // (SE) and Rotate(SE, 2) is 7 % 6 = 1 (NE).
      while( direction < 0 )
      {
         direction += Count;
      }

      return direction % Count;
   }
}
