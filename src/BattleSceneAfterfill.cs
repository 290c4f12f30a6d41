using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Health bar whose lost portion drains after a delay: a drop waits sliderChangeLagMax updates,
/// then shrinks by sliderDiminishRate per update until it meets currentCharacterHealth.
/// </summary>
public class BattleSceneAfterfill : MonoBehaviour
{
    public int currentCharacterHealth;
    [Space (10f)] public Slider slider;
    public int currentSliderValue;

    [Space (10f)] public int sliderChangeLagMax;
    public int sliderChangeLagLeft;
    public int sliderDiminishRate;

    void Start()
    {
        slider = GetComponent<Slider>();
        // -1 means idle; only a positive count ticks down and only 0 drains.
        sliderChangeLagLeft = -1;
    }

    void Update()
    {
        if (sliderChangeLagLeft > 0)
        {
            sliderChangeLagLeft--;
        }
        else if (sliderChangeLagLeft == 0)
        {
            //If the slider value and current character health is the same.
            if (currentSliderValue == currentCharacterHealth)
            {
                sliderChangeLagLeft = -1;
            }
            else if (currentSliderValue > currentCharacterHealth)
            {
                // Slider and tracked value move together; the clamp below stops both at health.
                slider.value -= sliderDiminishRate;
                currentSliderValue -= sliderDiminishRate;
                if (currentSliderValue < currentCharacterHealth)
                {
                    slider.value = currentCharacterHealth;
                    currentSliderValue = currentCharacterHealth;
                }
            }
        }
    }

    public void Setup(float maxHP, int currentHP)
    {
        slider.maxValue = (int)maxHP;
        slider.value = currentHP;
        // The tracked value starts where the slider shows, so only a later loss drains.
        currentSliderValue = currentHP;
    }

    public void UpdateCurrentHealth(int newCurrentCharacterHealth)
    {
        currentCharacterHealth = newCurrentCharacterHealth;
        // A loss restarts the delay on every hit, so repeated hits keep postponing the drain; a
        // gain is shown at once with no delay.
        if (currentSliderValue > currentCharacterHealth)
        {
            sliderChangeLagLeft = sliderChangeLagMax;
        }
        else if (currentSliderValue < currentCharacterHealth)
        {
            slider.value = currentCharacterHealth;
            currentSliderValue = currentCharacterHealth;
        }
    }
}
