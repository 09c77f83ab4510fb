using System; using System.Collections.Generic; public class SmokeButton : ProgressButton
{

}
