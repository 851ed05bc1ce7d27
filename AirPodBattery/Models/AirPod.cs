/*
 * Holds battery text for the left earbud, the right earbud and the case, plus an image path; it
 * starts with empty readings and a not-connected image.
 */
namespace AirPodBattery.Models
{
    public class AirPod
    {
        public string LeftAirPod { get; set; }
        public string RightAirPod { get; set; }
        public string Case { get; set; }
        public string ImageSource { get; set; }

        public AirPod()
        {
            ImageSource = "airpods-not-connected.png";
            LeftAirPod = "";
            RightAirPod = "";
            Case = "";
        }
    }
}
