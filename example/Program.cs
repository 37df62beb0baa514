// Plays the flight scene: each line of standard input is one step of gamepad input, answered by one line of state.
FlightScene scene = FlightScene.Load();
string line;
while ((line = System.Console.ReadLine()) != null)
{
    System.Console.WriteLine(scene.Play(line));
}
